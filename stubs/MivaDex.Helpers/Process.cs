// Stand-in for the maker's MivaDex.Helpers.Process (not in the tree): hands out the current process.
namespace MivaDex.Helpers.Process
{
    public interface IProcessStarter
    {
        System.Diagnostics.Process GetCurrentProcess();
    }

    public interface IFactory
    {
        IProcessStarter New_ProcessStarter();
    }

    public sealed class Factory : IFactory
    {
        public static readonly IFactory I = new Factory();

        public IProcessStarter New_ProcessStarter()
        {
            return new ProcessStarter();
        }

        private sealed class ProcessStarter : IProcessStarter
        {
            public System.Diagnostics.Process GetCurrentProcess()
            {
                return System.Diagnostics.Process.GetCurrentProcess();
            }
        }
    }
}

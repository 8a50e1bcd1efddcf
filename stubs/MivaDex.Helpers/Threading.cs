// Stand-in for the maker's MivaDex.Helpers.Threading (not in the tree): a worker thread that takes
// one argument, as the parts start it.
using System.Threading;

namespace MivaDex.Helpers.Threading
{
    public interface IThread
    {
        void Start(object parameter);
    }

    public interface IFactory
    {
        IThread New_Thread(ParameterizedThreadStart start);
    }

    public sealed class Factory : IFactory
    {
        public static readonly IFactory I = new Factory();

        public IThread New_Thread(ParameterizedThreadStart start)
        {
            return new WorkerThread(start);
        }
    }

    internal sealed class WorkerThread : IThread
    {
        private readonly Thread thread;

        public WorkerThread(ParameterizedThreadStart start)
        {
            // A background thread, so a worker still running does not keep the program alive.
            thread = new Thread(start) { IsBackground = true };
        }

        public void Start(object parameter)
        {
            thread.Start(parameter);
        }
    }
}

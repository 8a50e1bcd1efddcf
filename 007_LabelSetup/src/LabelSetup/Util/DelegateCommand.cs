using System;
using System.Windows.Input;

namespace LabelSetup.Util
{
    /// <summary>
    /// ICommand that runs one action. The view models enable their buttons through bound flags,
    /// so the command itself can always execute.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;

        public DelegateCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute();
        }
    }
}

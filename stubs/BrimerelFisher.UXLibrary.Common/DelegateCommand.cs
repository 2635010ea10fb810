// Replaces the BrimerelFisher UX library's DelegateCommand: a command that runs an action.
using System;
using System.Windows.Input;

namespace BrimerelFisher.UXLibrary.Common
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;

        public DelegateCommand(Action<object> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// The command can always run, so this never fires.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}

/*
 * Wraps a parameterless Action as a WPF ICommand that can always run; the command parameter is
 * ignored.
 */
using System;
using System.Windows.Input;

namespace Symelor.Shared.Wpf
{
    public class CommandHandler : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            // Subscriptions are discarded and the event is never raised, so bound controls never
            // query CanExecute again.
            add { ; }
            remove { ; }
        }

        private Action ExecuteMethod { get; set; }

        public CommandHandler(Action executeMethod)
        {
            ExecuteMethod = executeMethod;
        }

        public void Execute(object parameter)
        {
            // A null action given to the constructor fails here, not when the command is built.
            ExecuteMethod.Invoke();
        }
    }
}

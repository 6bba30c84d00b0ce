/*
 * Wraps a delegate as an ICommand that can always execute. The parameterless constructor wraps its
 * action in a lambda that ignores the parameter, so both constructors store the same one-argument
 * delegate that Execute calls.
 */
using System;
using System.Windows.Input;

namespace Configuratore_XC3.ViewModel
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _action;

        public DelegateCommand(Action action)
        {
            _action = parameter => action();
        }

        // a command whose control hands a parameter (CommandParameter)
        public DelegateCommand(Action<object> action)
        {
            _action = action;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _action(parameter);
        }
    }
}

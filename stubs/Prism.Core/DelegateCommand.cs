// Stand-in for Prism.Core's DelegateCommand<T>, which no package source here serves: only the
// members that the view models use.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// An ICommand that runs a delegate with the command parameter, optionally guarded by a
    /// can-execute delegate.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public bool CanExecute(object parameter) => _canExecuteMethod((T)parameter);

        public void Execute(object parameter) => _executeMethod((T)parameter);
    }
}

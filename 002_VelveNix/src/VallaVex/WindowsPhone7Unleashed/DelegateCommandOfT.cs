/*
 * Wraps an action and an optional predicate as an ICommand. Execute and CanExecute cast their
 * object parameter to T and pass it on; without a predicate, CanExecute always returns true.
 */
using System;
using System.Windows.Input;

namespace VallaVex.WindowsPhone7Unleashed
{
    /// <summary>
    /// An ICommand that runs a delegate; canExecute, when given, decides whether it may run.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> executeAction;
        readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> executeAction, Func<T, bool> canExecute)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Passes a null predicate, which CanExecute treats as always able to run.
        /// </summary>
        public DelegateCommand(Action<T> executeAction)
            : this(executeAction, null)
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            executeAction((T)parameter);
        }
    }
}

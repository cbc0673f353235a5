/*
 * Fixes the command parameter type to object, handing the execute delegate, and optionally a
 * can-execute predicate, unchanged to the generic base.
 */
using System;
using System.Windows;

namespace VallaVex.WindowsPhone7Unleashed
{
    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecute)
            : base(executeAction, canExecute)
        {
        }

        public DelegateCommand(Action<object> executeAction)
            : base(executeAction)
        {
        }
    }
}

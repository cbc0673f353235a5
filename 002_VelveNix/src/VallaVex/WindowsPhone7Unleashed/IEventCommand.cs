/*
 * Adds to ICommand the name of the event tied to the command.
 */
using System;
using System.Windows.Input;

namespace VallaVex.WindowsPhone7Unleashed
{
    public interface IEventCommand : ICommand
    {
        String EventName { get; }
    }
}

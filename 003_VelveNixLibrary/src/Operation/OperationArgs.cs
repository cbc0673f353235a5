/*
 * Event arguments carrying an operation's outcome: an error flag, the exception and an untyped
 * response.
 */
using System;

namespace VelveNix.Library.Operation
{
    public class OperationArgs : EventArgs
    {
        public bool HasError { get; set; }
        public Exception Exception { get; set; }
        public object Response { get; set; }
    }
}

/*
 * Event data carrying the ErrorType value raised with an error event.
 */
using System;

namespace Symelor.Shared.Drivers
{
    public class ErrorEventArgs : EventArgs
    {
        public ErrorType Error { get; private set; }
        public ErrorEventArgs(ErrorType errorType)
        {
            Error = errorType;
        }
    }
}

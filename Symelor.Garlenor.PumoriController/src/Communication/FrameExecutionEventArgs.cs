/*
 * Carry the outcome of a frame execution to event handlers. FrameExecutionConfirmedEventArgs holds
 * the frame that confirmed it, and FrameExecutionAbortedEventArgs holds the CommunicationResult
 * that ended it.
 */
using System;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Communication
{
    [Serializable]
    internal class FrameExecutionConfirmedEventArgs : EventArgs
    {
        internal Frame ReceivedFrame { get; private set; }

        internal FrameExecutionConfirmedEventArgs(Frame receivedFrame)
        {
            ReceivedFrame = receivedFrame;
        }
    }

    [Serializable]
    internal class FrameExecutionAbortedEventArgs : EventArgs
    {
        /// <summary>
        /// CommunicationManager's command abort handler passes this value on to
        /// CommandFrameReceived subscribers.
        /// </summary>
        internal CommunicationResult Error { get; private set; }

        internal FrameExecutionAbortedEventArgs(CommunicationResult error)
        {
            Error = error;
        }
    }
}

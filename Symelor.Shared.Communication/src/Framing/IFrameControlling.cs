/*
 * A minimal frame channel: send a frame and observe the received, sent and error events.
 */
using System;

namespace Symelor.Shared.Communication.Framing
{
    public interface IFrameControlling
    {
        event EventHandler<FrameEventArgs> FrameReceived;
        event EventHandler<FrameEventArgs> FrameSent;
        event EventHandler<FrameErrorArgs> ErrorOccured;

        void SendFrame(IFrame frame);
    }
}

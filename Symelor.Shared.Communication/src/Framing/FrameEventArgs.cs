/*
 * Event data pairing a frame with whether it answered a request; the single-argument constructor
 * marks it Requested, and both values are fixed once constructed.
 */
using System;

namespace Symelor.Shared.Communication.Framing
{
    public class FrameEventArgs : EventArgs
    {
        public FrameEventArgs(IFrame frame) : this(frame, FrameReceivedType.Requested)
        {
        }

        public FrameEventArgs(IFrame frame, FrameReceivedType frameReceivedType)
        {
            Frame = frame;
            FrameReceivedType = frameReceivedType;
        }

        public IFrame Frame { get; private set; }

        public FrameReceivedType FrameReceivedType { get; private set; }
    }
}

/*
 * Carries a FrameError code and the frame it concerns, both fixed at construction, for
 * ErrorOccured handlers.
 */
using System;

namespace Symelor.Shared.Communication.Framing
{
    public class FrameErrorArgs : EventArgs
    {
        public FrameErrorArgs(FrameError error, IFrame frame)
        {
            Error = error;
            Frame = frame;
        }

        public FrameError Error { get; private set; }

        public IFrame Frame { get; private set; }
    }
}

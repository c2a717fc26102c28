using System.Collections.Generic;
using Symelor.Shared.Drivers;

namespace Symelor.Shared.Communication.Framing
{
    /// <summary>
    /// Base for handlers that receive whole frames from a lower layer and collect them until
    /// AnalyzeReceivedFrameBuffer can assemble complete frames.
    /// </summary>
    public abstract class FrameBufferedFrameHandler : FrameHandler
    {
        private readonly object _rxFrameBufferLock = new object();

        protected FrameBufferedFrameHandler()
        {
            RxFrameBuffer = new List<IFrame>();
        }

        protected FrameBufferedFrameHandler(IFrameHandler frameHandler)
            : base(frameHandler)
        {
            RxFrameBuffer = new List<IFrame>();
        }

        protected List<IFrame> RxFrameBuffer { get; private set; }

        protected object RxFrameBufferLock
        {
            get { return _rxFrameBufferLock; }
        }

        protected override void OnFrameReceived(object sender, FrameEventArgs e)
        {
            if (e.Frame != null)
            {
                IList<IFrame> frames;

                // Buffer mutation and parsing happen under the lock so concurrent receive
                // callbacks see a consistent buffer; matching runs after the lock is released.
                lock (RxFrameBufferLock)
                {
                    // add the received frame to the buffer and analyze the buffer for complete frames
                    RxFrameBuffer.Add(e.Frame);

                    // parse buffer, returns null if there is no complete frame within
                    frames = AnalyzeReceivedFrameBuffer();
                }

                // check, if the frame completes a frame that is executing
                ControlReceivedFrames(frames);
            }
        }

        /// <summary>
        /// Called with RxFrameBufferLock held; returning null or an empty list means no complete
        /// frame yet, and the implementation must remove consumed frames itself.
        /// </summary>
        protected abstract IList<IFrame> AnalyzeReceivedFrameBuffer();
    }
}

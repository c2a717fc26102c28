/*
 * Collects received bytes, from a device event or from lower-layer frames, into one growing buffer
 * and lets a subclass cut complete frames out of it. DataReceived appends and parses under
 * RxDataBufferLock, then passes the frames to ControlReceivedFrames only after releasing the lock.
 * Bytes stay buffered across calls, so a frame split into chunks of 3 and 5 bytes is parsed once
 * all 8 bytes are in.
 */
using System.Collections.Generic;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Drivers;
using System.Reflection;

namespace Symelor.Shared.Communication.Framing
{
    public abstract class DataBufferedFrameHandler : FrameHandler
    {
        private readonly object _rxDataBufferLock = new object();

        protected DataBufferedFrameHandler()
        {
            RxDataBuffer = new List<byte>();
        }

        protected DataBufferedFrameHandler(IFrameHandler frameHandler)
            : base(frameHandler)
        {
            RxDataBuffer = new List<byte>();
        }

        protected List<byte> RxDataBuffer { get; set; }

        protected object RxDataBufferLock
        {
            get { return _rxDataBufferLock; }
        }

        /// <summary>
        /// removes data from the rx buffer after it's been processed successfully
        /// </summary>
        public void RemoveRxDataBuffer(int from, int count)
        {
            // Takes no lock of its own; when called from AnalyzeReceivedDataBuffer it runs under
            // the lock DataReceived already holds.
            RxDataBuffer.RemoveRange(from, count);
        }

        protected void OnDataReceived(object sender, DeviceDataReceivedEventArgs e)
        {
            DataReceived(e.Data);
        }

        protected override void OnFrameReceived(object sender, FrameEventArgs e)
        {
            // Only the bytes are buffered, and a frame with null FrameData is dropped.
            if (e.Frame != null && e.Frame.FrameData != null)
            {
                DataReceived(e.Frame.FrameData);
            }
        }

        protected override IList<IFrame> AnalyzeReceivedFrame(IFrame receivedFrame)
        {
            // just forward passed on frame...
            return new List<IFrame>{receivedFrame};
        }

        private void DataReceived(List<byte> data)
        {
            // A null or empty chunk triggers neither parsing nor matching.
            if (data != null && data.Count > 0)
            {
                IList<IFrame> frames;

                lock (RxDataBufferLock)
                {
                    // add the received frame to the buffer and analyze the buffer for complete frames
                    RxDataBuffer.AddRange(data);

                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Receivedata: " + RxDataBuffer.ToArray().ToHexStringDebugBigEndian());
                    }

                    // parse buffer...
                    frames = AnalyzeReceivedDataBuffer();
                }

                // check, if the frame completes a frame that is executing
                ControlReceivedFrames(frames);
            }
        }

        /// <summary>
        /// Must parse RxDataBuffer and return the complete frames; ControlReceivedFrames skips a
        /// null result.
        /// </summary>
        protected abstract IList<IFrame> AnalyzeReceivedDataBuffer();
    }
}

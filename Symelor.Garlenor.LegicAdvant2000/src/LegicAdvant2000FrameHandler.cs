/*
 * Splits bytes received from a device into length-prefixed frames and checks each one against its
 * trailer, which is either a CRC or an LRC depending on LegicAdvant2000Framing.UseCrc. It also
 * decides whether a reply belongs to a sent frame. Wrapping and unwrapping are left to
 * LegicAdvant2000Framing. AnalyzeReceivedDataBuffer calls AnalyzeNextFrame repeatedly, and each
 * call consumes one valid frame from RxDataBuffer together with any bytes before it. Exceptions
 * are logged when the logger is on and produce null.
 */
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.Framing;
using Symelor.Shared.Drivers;
using Symelor.Shared.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class LegicAdvant2000FrameHandler : DeviceFrameHandler
    {
        public LegicAdvant2000FrameHandler(IDevice device)
            : base(device)
        {
        }

        /// <summary>
        /// A reply matches when both frames have at least two bytes and their second bytes, the
        /// first after the length byte, are equal, or the reply's second byte is 48.
        /// </summary>
        protected override bool IsFrameControlled(IFrame sentFrame, IFrame receivedFrame)
        {
            return sentFrame.FrameData != null &&
                sentFrame.FrameData.Count >= 2 &&
                receivedFrame.FrameData != null &&
                receivedFrame.FrameData.Count >= 2 &&
                (sentFrame.FrameData[1] == receivedFrame.FrameData[1] ||
                receivedFrame.FrameData[1] == 48);
        }

        /// <summary>
        /// If an exception occurs, the frames collected so far are dropped and null is returned
        /// instead of a partial list.
        /// </summary>
        protected override IList<IFrame> AnalyzeReceivedDataBuffer()
        {
            try
            {
                var result = new List<IFrame>();

                IFrame frame = null;

                while ((frame = AnalyzeNextFrame()) != null)
                {
                    result.Add(frame);
                }

                return result;
            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Tries each start offset in turn and returns the first frame whose length byte fits
        /// within the buffer and whose trailer checks out. For example, with LRC and buffer {03,
        /// 10, 20, 30} at offset 0, the length is 4 and 30 must equal 03^10^20.
        /// </summary>
        private IFrame AnalyzeNextFrame()
        {
            IFrame retVal = null;

            try
            {
                if (RxDataBuffer.Count > 0)
                {
                    // The scan stops two bytes before the end, so a buffer of two bytes or fewer
                    // is never scanned.
                    for (int i = 0; i < RxDataBuffer.Count - 2; i++)
                    {
                        // The length byte counts the bytes after itself, so adding one gives the
                        // total length. The result lies between 1 and 256, and a length byte of 0
                        // is rejected by the check below.
                        int expectedFrameLength = (RxDataBuffer[i] & byte.MaxValue) + 1;

                        // The frame starting at offset i must lie entirely inside the buffer.
                        if (expectedFrameLength >= 2 &&
                            RxDataBuffer.Count >= expectedFrameLength &&
                            RxDataBuffer.Count >= i + expectedFrameLength)
                        {
                            List<byte> rxFrameList = RxDataBuffer.GetRange(i, expectedFrameLength);

                            if (rxFrameList.Count >= 2)
                            {
                                if (LegicAdvant2000Framing.UseCrc)
                                {
                                    if (rxFrameList.Count < 2)
                                    {
                                        continue;
                                    }

                                    // The CRC covers everything except the last two bytes and is
                                    // compared with the trailing bytes of the same count.
                                    byte[] crc = LegicAdvant2000Framing.DoCrc(rxFrameList.GetRange(0, rxFrameList.Count - 2));

                                    if (!rxFrameList.Skip(rxFrameList.Count - crc.Length).SequenceEqual(crc))
                                    {
                                        // On a mismatch the scan moves to the next offset, so a
                                        // bad byte at i does not block a valid frame later in the
                                        // buffer.
                                        continue;
                                    }

                                    // Removal starts at 0, so bytes before the frame are discarded
                                    // along with it.
                                    RxDataBuffer.RemoveRange(0, i + expectedFrameLength);

                                    return new Frame()
                                    {
                                        FrameData = rxFrameList
                                    };
                                }
                                else
                                {
                                    if (rxFrameList.Count < 2)
                                    {
                                        continue;
                                    }

                                    // In LRC mode, every byte except the last is XORed together
                                    // and the result must equal the last byte.
                                    byte lrc = LegicAdvant2000Framing.DoLrc(rxFrameList.GetRange(0, rxFrameList.Count - 1));

                                    if (rxFrameList.Last().Equals(lrc))
                                    {
                                        RxDataBuffer.RemoveRange(0, i + expectedFrameLength);

                                        return new Frame()
                                        {
                                            FrameData = rxFrameList
                                        };
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }
            }

            // Null means no complete valid frame was found, or an exception was caught.
            return retVal;
        }

        protected override IFrame WrapFrame(IFrame frame)
        {
            return LegicAdvant2000Framing.Wrap(frame);
        }

        protected override IFrame UnwrapFrame(IFrame frame)
        {
            return LegicAdvant2000Framing.Unwrap(frame);
        }
    }
}

/*
 * Static helpers for the device framing: a length byte, then the payload, then a trailer. The
 * trailer is one XOR byte or a two-byte CRC, chosen by the process-wide UseCrc flag. Wrap builds
 * this layout and Unwrap strips it. The frame handler uses DoLrc and DoCrc to check received
 * frames, so both directions must see the same UseCrc value.
 */
using System.Collections.Generic;
using System.Linq;

using Symelor.Shared.Communication.Framing;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class LegicAdvant2000Framing
    {
        public static bool UseCrc { get; set; }

        public static byte DoLrc(List<byte> frame)
        {
            return DoLrc(frame.ToArray());
        }

        public static byte DoLrc(byte[] frame)
        {
            // XOR of all bytes, and 0 for empty input. For example, {01, 02, 03} gives 00.
            byte result = 0;

            for (int i = 0; i < frame.Length; i++)
            {
                result ^= frame[i];
            }

            return result;
        }

        public static byte[] DoCrc(List<byte> frame)
        {
            return DoCrc(frame.ToArray());
        }

        /// <summary>
        /// Bitwise CRC-16, shifted right, with polynomial 0x8408 (0x1021 bit-reversed), starting at
        /// 0 with no final XOR. Empty input gives 0. The 16-bit result is turned into bytes by the
        /// shared big-endian extension.
        /// </summary>
        public static byte[] DoCrc(byte[] frame)
        {
            int result = 0;

            for (int i = 0; i < frame.Length; i++)
            {
                // Each byte is XORed into the low bits, then eight shifts process it lowest bit
                // first. The ushort casts keep the value within 16 bits.
                result = result ^ frame[i];

                for (int j = 0; j < 8; j++)
                {
                    if ((result & 1) == 1)
                    {
                        result = (ushort)((result >> 1) ^ 0x8408);
                    }
                    else
                    {
                        result = (ushort)(result >> 1);
                    }
                }
            }

            return ((ushort)result).ToByteArrayBigEndian();
        }

        public static IFrame Wrap(IFrame rawFrame)
        {
            // The length byte counts payload plus trailer but not itself. A 3-byte payload gives 4
            // with LRC or 5 with CRC, which matches the +1 the handler adds. The byte cast wraps
            // lengths above 255.
            int frameLength = rawFrame.FrameData.Count + (UseCrc ? 2 : 1);

            IFrame result = new Frame();
            result.FrameData.Add((byte)frameLength);
            result.FrameData.AddRange(rawFrame.FrameData);
            if (UseCrc)
            {
                // The trailer covers the length byte and the payload, which are the same ranges
                // the handler checks on receipt.
                result.FrameData.AddRange(DoCrc(result.FrameData));
            }
            else
            {
                result.FrameData.Add(DoLrc(result.FrameData));
            }

            return result;
        }

        public static IFrame Unwrap(IFrame rawFrame)
        {
            IFrame result = new Frame();
            if (UseCrc)
            {
                // Skips the length byte and drops the two CRC bytes. GetRange throws on frames
                // shorter than three bytes.
                result.FrameData.AddRange(rawFrame.FrameData.GetRange(1, rawFrame.FrameData.Count - 3));
            }
            else
            {
                // Skips the length byte and drops the one LRC byte. GetRange throws on frames
                // shorter than two bytes.
                result.FrameData.AddRange(rawFrame.FrameData.GetRange(1, rawFrame.FrameData.Count - 2));
            }

            return result;
        }
    }
}

/*
 * Turns a SAPI and payload into escaped wire bytes and back again, and splits long data into
 * packets. EscapedFrame computes the CRC over the SAPI and payload, appends it low byte first,
 * then escapes every byte and adds a delimiter at each end. TryCreateFrame reverses these steps:
 * it strips the delimiters, unescapes, checks the CRC and only then builds a frame. CreatePackets
 * does not build frames; it only cuts data into chunks that leave room at the front.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Communication
{
    /// <summary>
    /// One frame of the programmer protocol: 7E | escaped( SAPI | PAYLOAD | CRC16 ) | 7E.
    /// Escaping turns 7D into 7D 5D and 7E into 7D 5E. The CRC (polynomial 0x8408, load value
    /// 0xFFFF, ones' complement) covers SAPI and payload and is sent low byte first.
    /// </summary>
    [Serializable]
    internal class Frame
    {
        private const byte Delimiter = 0x7E;
        private const byte EscapeChar = 0x7D;
        private const byte EscapeMask = 0x20;
        private const int CrcPattern = 0x8408;

        /// <summary>
        /// The service access point identifier.
        /// </summary>
        internal byte Sapi { get; private set; }

        /// <summary>
        /// The payload without SAPI and CRC.
        /// </summary>
        internal byte[] Payload { get; private set; }

        /// <summary>
        /// The bytes to send, escaped and with both delimiters.
        /// </summary>
        internal byte[] EscapedFrame
        {
            get
            {
                List<byte> raw = new List<byte>(Payload.Length + 3);
                raw.Add(Sapi);
                raw.AddRange(Payload);
                // The CRC is taken before escaping, so CRC bytes that equal 7E or 7D are escaped
                // like any other byte.
                ushort crc = CalculateCrc(raw, raw.Count);
                raw.Add((byte)(crc & 0xFF));
                raw.Add((byte)(crc >> 8));

                List<byte> escaped = new List<byte>(raw.Count + 4);
                escaped.Add(Delimiter);
                foreach (byte b in raw)
                {
                    if (b == Delimiter || b == EscapeChar)
                    {
                        escaped.Add(EscapeChar);
                        // XOR with 0x20 maps 7E to 5E and 7D to 5D; the receiver XORs the byte
                        // after 7D back.
                        escaped.Add((byte)(b ^ EscapeMask));
                    }
                    else
                    {
                        escaped.Add(b);
                    }
                }
                escaped.Add(Delimiter);
                return escaped.ToArray();
            }
        }

        internal Frame(byte sapi, byte[] payload)
        {
            Sapi = sapi;
            // A null payload becomes empty, so EscapedFrame and ToString need no null check; such
            // a frame carries the SAPI and the two CRC bytes only.
            Payload = payload ?? new byte[0];
        }

        /// <summary>
        /// Builds a frame from the raw bytes the driver cut out, delimiters included.
        /// </summary>
        internal static CommunicationResult TryCreateFrame(byte[] rawFrame, out Frame frame)
        {
            frame = null;
            if (rawFrame == null)
            {
                return CommunicationResult.InvalidValues;
            }

            int start = 0;
            int end = rawFrame.Length;
            // Each delimiter is optional, and at most one is stripped at each end.
            if (end > 0 && rawFrame[0] == Delimiter)
            {
                start++;
            }
            if (end > start && rawFrame[end - 1] == Delimiter)
            {
                end--;
            }

            List<byte> raw = new List<byte>(end - start);
            for (int i = start; i < end; i++)
            {
                if (rawFrame[i] == EscapeChar)
                {
                    // An escape character as the last byte has nothing to unescape, so the frame
                    // is rejected.
                    if (++i >= end)
                    {
                        return CommunicationResult.InvalidValues;
                    }
                    raw.Add((byte)(rawFrame[i] ^ EscapeMask));
                }
                else if (rawFrame[i] == Delimiter)
                {
                    // An unescaped delimiter inside the frame means the bytes hold more or less
                    // than one frame.
                    return CommunicationResult.InvalidValues;
                }
                else
                {
                    raw.Add(rawFrame[i]);
                }
            }

            // The SAPI and two CRC bytes are the minimum; exactly three bytes give an empty
            // payload.
            if (raw.Count < 3)
            {
                return CommunicationResult.InvalidValues;
            }

            // The CRC is recomputed over all but the last two bytes and compared low byte first,
            // the order EscapedFrame sends it.
            ushort crc = CalculateCrc(raw, raw.Count - 2);
            if (raw[raw.Count - 2] != (byte)(crc & 0xFF) || raw[raw.Count - 1] != (byte)(crc >> 8))
            {
                return CommunicationResult.WrongCrc;
            }

            // The payload is the raw.Count - 3 bytes between the SAPI at index 0 and the CRC.
            frame = new Frame(raw[0], raw.GetRange(1, raw.Count - 3).ToArray());
            return CommunicationResult.Successful;
        }

        /// <summary>
        /// Cuts data into packets of at most maxBufferSize bytes, each starting with
        /// reservedLeadingBytes zero bytes for the caller's opcode and counter.
        /// No data gives no packet.
        /// </summary>
        internal static List<byte[]> CreatePackets(byte[] data, int reservedLeadingBytes, ushort maxBufferSize)
        {
            List<byte[]> packets = new List<byte[]>();
            if (data == null || data.Length == 0)
            {
                return packets;
            }

            // Example: maxBufferSize 64 and 2 reserved bytes give chunks of 62; 130 bytes of data
            // give packets of 64, 64 and 8 bytes.
            int chunkSize = maxBufferSize - reservedLeadingBytes;
            if (chunkSize <= 0)
            {
                // With a chunk size of zero the offset would never advance and the loop would not
                // end.
                throw new InvalidOperationException("The buffer size of the programmer is not known.");
            }

            for (int offset = 0; offset < data.Length; offset += chunkSize)
            {
                int length = Math.Min(chunkSize, data.Length - offset);
                byte[] packet = new byte[reservedLeadingBytes + length];
                Array.Copy(data, offset, packet, reservedLeadingBytes, length);
                packets.Add(packet);
            }

            return packets;
        }

        private static ushort CalculateCrc(IList<byte> data, int count)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                int val = data[i];
                for (int position = 0; position < 8; position++)
                {
                    // This is the bit-reflected form of CRC polynomial 0x1021: data bits are taken
                    // lowest first, and the register shifts right.
                    if (((val ^ crc) & 0x0001) > 0)
                    {
                        crc >>= 1;
                        crc ^= CrcPattern;
                    }
                    else
                    {
                        crc >>= 1;
                    }
                    val >>= 1;
                }
            }
            // The register only shifts right and XORs 16-bit values, so it stays within 16 bits,
            // and the complement can be cast without loss.
            return (ushort)~crc;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // For example, SAPI 5 with payload 01 A2 prints "Sapi: 0x05, Payload: 01 A2".
            builder.AppendFormat("Sapi: 0x{0:X2}, Payload:", Sapi);
            foreach (byte b in Payload)
            {
                builder.AppendFormat(" {0:X2}", b);
            }
            return builder.ToString();
        }
    }
}

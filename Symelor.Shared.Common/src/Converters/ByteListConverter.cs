/*
 * Packs a list of bits into bytes, least significant bit first, rounding the byte count up. For
 * example, [true, false, true] gives the single byte 0x05, and ten bits give two bytes, with the
 * ninth bit in bit 0 of the second byte.
 */
namespace Symelor.Shared.Common.Converters
{
    using System.Collections.Generic;

    public class ByteListConverter
    {
        public static List<byte> ToByteArray(List<bool> bits)
        {
            int byteCount = bits.Count / 8;
            if (bits.Count % 8 != 0) byteCount++;
            byte[] bytes = new byte[byteCount];
            int byteIndex = 0;
            int bitIndex = 0;

            foreach (bool bit in bits)
            {
                if (bit)
                {
                    bytes[byteIndex] |= (byte)(1 << (bitIndex));
                }

                bitIndex++;

                if (bitIndex == 8)
                {
                    bitIndex = 0;
                    byteIndex++;
                }
            }

            return new List<byte> (bytes);
        }
    }
}

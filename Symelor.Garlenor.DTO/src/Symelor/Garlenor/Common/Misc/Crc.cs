using System.Collections.Generic;

namespace Symelor.Garlenor.Common.Misc
{
    /// <summary>
    /// Checksums of card data and files:
    /// CRC-8 (polynomial 0x63, start 0x55, bitwise reflected) of the LEGIC segment data,
    /// CRC-16 (reflected polynomial 0x8408 with a given start value, complemented, low byte first)
    /// as used on the communication lines, and CRC-32 (IEEE 802.3, low byte first).
    /// </summary>
    public static class Crc
    {
        private const byte Crc8Polynomial = 0x63;
        private const byte Crc8Preset = 0x55;
        private const int Crc16Polynomial = 0x8408;
        private const uint Crc32Polynomial = 0xEDB88320;

        /// <summary>
        /// CRC-8 over all bytes of data.
        /// </summary>
        public static byte CreateCrc(byte[] data)
        {
            // Reflected form: the polynomial 0x63 bit-reversed is 0xC6, and the start value 0x55
            // bit-reversed is 0xAA.
            byte reflectedPolynomial = ReverseBits(Crc8Polynomial);
            byte crc = ReverseBits(Crc8Preset);
            foreach (byte value in data)
            {
                crc ^= value;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x01) != 0 ? (byte)((crc >> 1) ^ reflectedPolynomial) : (byte)(crc >> 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// True when crc is the CRC-8 of data.
        /// </summary>
        public static bool CheckCrc(byte crc, byte[] data)
        {
            return CreateCrc(data) == crc;
        }

        /// <summary>
        /// CRC-16 over data, started with preset; returns the two checksum bytes, low byte first.
        /// </summary>
        public static List<byte> CalculateChecksum(List<byte> data, int preset)
        {
            int crc = preset & 0xFFFF;
            foreach (byte value in data)
            {
                crc ^= value;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x0001) != 0 ? (crc >> 1) ^ Crc16Polynomial : crc >> 1;
                }
            }
            crc = ~crc & 0xFFFF;
            return new List<byte> { (byte)crc, (byte)(crc >> 8) };
        }

        /// <summary>
        /// A new list of data followed by its two CRC-16 bytes.
        /// </summary>
        public static List<byte> AppendChecksum(List<byte> data, int preset)
        {
            List<byte> result = new List<byte>(data);
            result.AddRange(CalculateChecksum(data, preset));
            return result;
        }

        /// <summary>
        /// True when checksum holds the two CRC-16 bytes of data.
        /// </summary>
        public static bool VerifyChecksum(List<byte> data, List<byte> checksum, int preset)
        {
            List<byte> expected = CalculateChecksum(data, preset);
            return checksum != null && checksum.Count == expected.Count && checksum[0] == expected[0] && checksum[1] == expected[1];
        }

        /// <summary>
        /// CRC-32 over data as four bytes, low byte first.
        /// </summary>
        public static byte[] GetCrc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte value in data)
            {
                crc ^= value;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ Crc32Polynomial : crc >> 1;
                }
            }
            crc = ~crc;
            return new[] { (byte)crc, (byte)(crc >> 8), (byte)(crc >> 16), (byte)(crc >> 24) };
        }

        private static byte ReverseBits(byte value)
        {
            byte result = 0;
            for (int bit = 0; bit < 8; bit++)
            {
                result = (byte)((result << 1) | ((value >> bit) & 1));
            }
            return result;
        }
    }
}

/*
 * Writes a uint as four bytes, most significant first for big-endian and least significant first
 * for little-endian, into a new array or a caller's buffer. The buffer overloads write at
 * startIndex and advance it by 4, so several values can be packed in sequence. For example,
 * 0x12345678 gives 0x12, 0x34, 0x56, 0x78 big-endian and 0x78, 0x56, 0x34, 0x12 little-endian.
 */
namespace Symelor.Shared.Common.Extensions
{
    public static class UInt32Extensions
    {
        public static byte[] ToByteArrayBigEndian(this uint value)
        {
            // The low byte is set in the initializer; the three higher bytes come from shifting
            // right by 8, 16 and 24 bits.
            var result = new byte[] { 0, 0, 0, (byte)value };
            result[2] = (byte)(value >> 8);
            result[1] = (byte)(value >> 16);
            result[0] = (byte)(value >> 24);
            return result;
        }

        public static void ToByteArrayBigEndian(this uint value, byte[] destination, ref int startIndex)
        {
            ByteArrayExtensions.CheckStartIndexAndLength(destination, startIndex, 4);
            destination[startIndex + 3] = (byte)value;
            destination[startIndex + 2] = (byte)(value >> 8);
            destination[startIndex + 1] = (byte)(value >> 16);
            destination[startIndex] = (byte)(value >> 24);
            startIndex += 4;
        }

        public static byte[] ToByteArrayLittleEndian(this uint value)
        {
            return new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
        }

        public static void ToByteArrayLittleEndian(this uint value, byte[] destination, ref int startIndex)
        {
            ByteArrayExtensions.CheckStartIndexAndLength(destination, startIndex, 4);
            destination[startIndex] = (byte)value;
            destination[startIndex + 1] = (byte)(value >> 8);
            destination[startIndex + 2] = (byte)(value >> 16);
            destination[startIndex + 3] = (byte)(value >> 24);
            startIndex += 4;
        }
    }
}

/*
 * Writes a ushort as two bytes in big- or little-endian order, either into a new array or into a
 * caller's buffer at startIndex, advancing startIndex by 2 so writes can be chained. For example,
 * 0x1234 gives 0x12, 0x34 big-endian and 0x34, 0x12 little-endian.
 */
namespace Symelor.Shared.Common.Extensions
{
    public static class UInt16Extensions
    {
        public static byte[] ToByteArrayBigEndian(this ushort value)
        {
            var result = new byte[] { 0, (byte)value };
            result[0] = (byte)(value >> 8);
            return result;
        }

        public static void ToByteArrayBigEndian(this ushort value, byte[] destination, ref int startIndex)
        {
            ByteArrayExtensions.CheckStartIndexAndLength(destination, startIndex, 2);
            destination[startIndex + 1] = (byte)value;
            destination[startIndex] = (byte)(value >> 8);
            startIndex += 2;
        }

        public static byte[] ToByteArrayLittleEndian(this ushort value)
        {
            return new[] { (byte)value, (byte)(value >> 8) };
        }

        public static void ToByteArrayLittleEndian(this ushort value, byte[] destination, ref int startIndex)
        {
            ByteArrayExtensions.CheckStartIndexAndLength(destination, startIndex, 2);
            destination[startIndex] = (byte)value;
            destination[startIndex + 1] = (byte)(value >> 8);
            startIndex += 2;
        }
    }
}

namespace Symelor.Shared.Common.Extensions
{
    public static class Int32Extensions
    {
        /// <summary>
        /// Four bytes, most significant first (two's complement): 0x12345678 gives { 0x12, 0x34, 0x56, 0x78 }.
        /// </summary>
        public static byte[] ToByteArrayBigEndian(this int value)
        {
            return ((uint)value).ToByteArrayBigEndian();
        }

        public static void ToByteArrayBigEndian(this int value, byte[] destination, ref int startIndex)
        {
            ((uint)value).ToByteArrayBigEndian(destination, ref startIndex);
        }

        /// <summary>
        /// Four bytes, least significant first: 0x12345678 gives { 0x78, 0x56, 0x34, 0x12 }.
        /// </summary>
        public static byte[] ToByteArrayLittleEndian(this int value)
        {
            return ((uint)value).ToByteArrayLittleEndian();
        }

        public static void ToByteArrayLittleEndian(this int value, byte[] destination, ref int startIndex)
        {
            ((uint)value).ToByteArrayLittleEndian(destination, ref startIndex);
        }
    }
}

/*
 * Returns a ulong as eight bytes, most significant first; each byte is the value shifted right by
 * a multiple of 8 and truncated.
 */
namespace Symelor.Shared.Common.Extensions
{
    public static class UInt64Extensions
    {
        public static byte[] ToByteArrayBigEndian(this ulong value)
        {
            var result = new byte[8];
            result[7] = (byte)value;
            result[6] = (byte)(value >> 8);
            result[5] = (byte)(value >> 16);
            result[4] = (byte)(value >> 24);
            result[3] = (byte)(value >> 32);
            result[2] = (byte)(value >> 40);
            result[1] = (byte)(value >> 48);
            result[0] = (byte)(value >> 56);
            return result;
        }
    }
}

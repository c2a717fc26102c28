namespace Symelor.Shared.Common.Extensions
{
    public static class BooleanExtensions
    {
        /// <summary>
        /// true gives 1, false gives 0.
        /// </summary>
        public static byte ToByte(this bool value)
        {
            return value ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// Writes one byte (1 or 0) at startIndex and advances startIndex by 1.
        /// </summary>
        public static void ToByteArray(this bool value, byte[] destination, ref int startIndex)
        {
            ByteArrayExtensions.CheckStartIndexAndLength(destination, startIndex, 1);
            destination[startIndex] = value.ToByte();
            startIndex++;
        }
    }
}

namespace Symelor.Shared.Common.Extensions
{
    public static class ByteExtensions
    {
        /// <summary>
        /// Any non-zero value is true.
        /// </summary>
        public static bool ToBoolean(this byte value)
        {
            return value != 0;
        }
    }
}

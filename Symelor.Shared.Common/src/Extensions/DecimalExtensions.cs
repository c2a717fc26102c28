namespace Symelor.Shared.Common.Extensions
{
    using System;
    using System.Collections.Generic;

    public static class DecimalExtensions
    {
        /// <summary>
        /// The integral value as an unsigned big-endian number in as few bytes as it needs (at
        /// least one): 256 gives { 0x01, 0x00 }. The inverse of byte[].ToDecimalBigEndian().
        /// </summary>
        public static byte[] ToByteArrayBigEndian(this decimal value)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value", "Only positive numbers can be converted.");
            }

            var number = decimal.Truncate(value);
            var bytes = new List<byte>();

            do
            {
                bytes.Insert(0, (byte)(number % 256));
                number = decimal.Truncate(number / 256);
            }
            while (number > 0);

            return bytes.ToArray();
        }
    }
}

using System;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System.Reflection;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.FileHandler.Conversion
{
    /// <summary>
    /// This class contains extension methods for byte arrays.
    /// </summary>
    internal static class ConversionExtensions
    {
        #region Methods
        /// <summary>
        /// This method converts the UID to a byte array.
        /// </summary>
        /// <param name="uid">the UID.</param>
        /// <returns>a byte array representing the UID.</returns>
        public static byte[] Serialize(this UID uid)
        {
            // A UID always takes a fixed 10-byte field.
            byte[] byteArray = new byte[10];
            int index = 0;
            Serialize(uid, byteArray, ref index);
            return byteArray;
        }

        /// <summary>
        /// This method converts the UID to a byte into an existing by array.
        /// </summary>
        /// <param name="uid">the UID.</param>
        /// <param name="byteArray">An existing byte array where the UID is written to at the 'index'</param>
        /// <param name="index">The index where the UID is written to in the byte array 'by reference'.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The exception is thrown if the byte array is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The exception is thrown if fewer than 10 bytes remain in the byte array after the index.
        /// </exception>
        public static void Serialize(this UID uid, byte[] byteArray, ref int index)
        {
            if (byteArray == null)
            {
                throw new ArgumentNullException("byteArray", "The byte array must not be null.");
            }
            // Only 10 bytes have to be free after index.
            if (byteArray.Length - index < 10)
            {
                throw new ArgumentException("The length of the byte array must be at least 13 and the index must be less than the length - 13.");
            }

            var uidValue = uid.Value;

            int uidLen = 0;
            for (int i = 0; i < 10; i++)
            {
                // Right aligns the value with zero bytes in front, so a 4-byte UID takes bytes 6
                // to 9. With more than 10 bytes only the first 10 are written.
                if (9 - i < uidValue.Length)
                {
                    byteArray[index] = uidValue[uidLen];
                    uidLen++;
                }
                else
                {
                    byteArray[index] = 0;
                }
                index++;
            }
        }

        /// <summary>
        /// This method converts an existing by array to an UID beginning at the 'index'.
        /// </summary>
        /// <param name="byteArray">An existing byte array.</param>
        /// <param name="index">The index where the UID should start in the byte array 'by reference'.</param>
        /// <param name="uid">The output - the UID.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The exception is thrown if the byte array is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The exception is thrown if fewer than 10 bytes remain in the byte array after the index.
        /// </exception>
        internal static bool TryDeserialize(this byte[] byteArray, ref int index, out UID uid)
        {
            if (byteArray == null)
            {
                throw new ArgumentNullException("byteArray", "The byte array must not be null.");
            }
            if (byteArray.Length - index < 10)
            {
                throw new ArgumentException("The length of the byte array must be at least 13 and the index must be less than the length - 13.");
            }

            try
            {
                int countValidValueBytes = 0;
                // Leading zero bytes are taken as padding; the length is counted from the first
                // non-zero byte to the end of the field.
                for (int i = 0; i < 10; i++)
                {
                    if (byteArray[index + i] != 0)
                    {
                        countValidValueBytes = 10 - i;
                        break;
                    }
                }

                // At least 4 bytes are kept, so 00 00 00 00 00 00 00 00 00 05 gives a 4-byte value
                // ending in 05, and an all-zero field gives 4 zero bytes.
                countValidValueBytes = countValidValueBytes < 4 ? 4 : countValidValueBytes;
                byte[] uidValue = new byte[countValidValueBytes];
                Array.Copy(byteArray, index + (10 - countValidValueBytes), uidValue, 0, countValidValueBytes);
                uid = new UID(uidValue);
                // The index moves forward only on success.
                index = index + 10;
                return true;
            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }
                uid = null;
                return false;
            }
        }
    }
    #endregion
}

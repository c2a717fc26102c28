namespace Symelor.Shared.Common.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Throws unless length bytes starting at startIndex lie inside the array.
        /// </summary>
        public static void CheckStartIndexAndLength(this byte[] value, int startIndex, int length)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value", "The byte array must not be null.");
            }

            if (startIndex < 0 || length < 0 || startIndex > value.Length - length)
            {
                throw new ArgumentOutOfRangeException("startIndex", string.Format("{0} bytes from index {1} do not fit into an array of {2} bytes.", length, startIndex, value.Length));
            }
        }

        #region Hex and decimal strings

        /// <summary>
        /// Two upper-case hex digits per byte in array order: { 0x0A, 0xBC } gives "0ABC".
        /// </summary>
        public static string ToHexStringBigEndian(this byte[] value)
        {
            return ToString(value, "{0:X2}", string.Empty);
        }

        /// <summary>
        /// Like ToHexStringBigEndian, with the bytes in reverse order: { 0x0A, 0xBC } gives "BC0A".
        /// </summary>
        public static string ToHexStringLittleEndian(this byte[] value)
        {
            return value == null ? null : ToHexStringBigEndian(value.Reverse().ToArray());
        }

        /// <summary>
        /// Hex bytes separated by a blank: { 0x0A, 0xBC } gives "0A BC".
        /// </summary>
        public static string ToHexStringSpacedBigEndian(this byte[] value)
        {
            return ToString(value, "{0:X2}", " ");
        }

        /// <summary>
        /// Readable form for logs: { 0x0A, 0xBC } gives "0x0A 0xBC"; null gives "null".
        /// </summary>
        public static string ToHexStringDebugBigEndian(this byte[] value)
        {
            return value == null ? "null" : ToString(value, "0x{0:X2}", " ");
        }

        /// <summary>
        /// The whole array read as one unsigned big-endian number: { 0x01, 0x00 } gives "256".
        /// </summary>
        public static string ToDecimalStringBigEndian(this byte[] value)
        {
            return value == null ? null : ToDecimalBigEndian(value).ToString();
        }

        /// <summary>
        /// Each byte as a decimal number, separated by a blank: { 0x0A, 0xBC } gives "10 188".
        /// </summary>
        public static string ToDecimalByteStringBigEndian(this byte[] value)
        {
            return ToString(value, "{0}", " ");
        }

        /// <summary>
        /// Readable form for logs: { 0x0A, 0xBC } gives "010 188"; null gives "null".
        /// </summary>
        public static string ToDecimalByteStringDebugBigEndian(this byte[] value)
        {
            return value == null ? "null" : ToString(value, "{0:000}", " ");
        }

        /// <summary>
        /// Each nibble as one decimal digit, high nibble first: { 0x12, 0x34 } gives "1234".
        /// </summary>
        public static string ConvertToBinaryCodedDecimalStringBigEndian(this byte[] value)
        {
            return ToString(value, "{0:X2}", string.Empty);
        }

        private static string ToString(byte[] value, string format, string separator)
        {
            if (value == null)
            {
                return null;
            }

            return string.Join(separator, value.Select(b => string.Format(format, b)));
        }

        #endregion

        #region Numbers

        /// <summary>
        /// The whole array read as one unsigned big-endian number (up to 12 bytes): { 0x01, 0x00 }
        /// gives 256.
        /// </summary>
        public static decimal ToDecimalBigEndian(this byte[] value)
        {
            var result = decimal.Zero;

            foreach (var b in value)
            {
                result = result * 256 + b;
            }

            return result;
        }

        public static ushort ToUInt16BigEndian(this byte[] value)
        {
            return (ushort)ReadBigEndian(value, 2);
        }

        public static ushort ToUInt16BigEndian(this byte[] value, ref int startIndex)
        {
            return (ushort)ReadBigEndian(value, ref startIndex, 2);
        }

        public static short ToInt16BigEndian(this byte[] value)
        {
            return (short)ReadBigEndian(value, 2);
        }

        public static short ToInt16BigEndian(this byte[] value, ref int startIndex)
        {
            return (short)ReadBigEndian(value, ref startIndex, 2);
        }

        public static uint ToUInt32BigEndian(this byte[] value)
        {
            return (uint)ReadBigEndian(value, 4);
        }

        public static uint ToUInt32BigEndian(this byte[] value, ref int startIndex)
        {
            return (uint)ReadBigEndian(value, ref startIndex, 4);
        }

        public static int ToInt32BigEndian(this byte[] value)
        {
            return (int)ReadBigEndian(value, 4);
        }

        public static int ToInt32BigEndian(this byte[] value, ref int startIndex)
        {
            return (int)ReadBigEndian(value, ref startIndex, 4);
        }

        public static ulong ToUInt64BigEndian(this byte[] value)
        {
            return ReadBigEndian(value, 8);
        }

        public static ulong ToUInt64BigEndian(this byte[] value, ref int startIndex)
        {
            return ReadBigEndian(value, ref startIndex, 8);
        }

        public static ushort ToUInt16LittleEndian(this byte[] value)
        {
            return (ushort)ReadLittleEndian(value, 2);
        }

        public static ushort ToUInt16LittleEndian(this byte[] value, ref int startIndex)
        {
            return (ushort)ReadLittleEndian(value, ref startIndex, 2);
        }

        public static uint ToUInt32LittleEndian(this byte[] value)
        {
            return (uint)ReadLittleEndian(value, 4);
        }

        public static uint ToUInt32LittleEndian(this byte[] value, ref int startIndex)
        {
            return (uint)ReadLittleEndian(value, ref startIndex, 4);
        }

        public static int ToInt32LittleEndian(this byte[] value)
        {
            return (int)ReadLittleEndian(value, 4);
        }

        public static int ToInt32LittleEndian(this byte[] value, ref int startIndex)
        {
            return (int)ReadLittleEndian(value, ref startIndex, 4);
        }

        /// <summary>
        /// Reads the first size bytes, most significant first; a shorter array is read whole, so
        /// { 0x01, 0x02 } read as UInt32 gives 0x0102.
        /// </summary>
        private static ulong ReadBigEndian(byte[] value, int size)
        {
            var startIndex = 0;
            return ReadBigEndian(value, ref startIndex, Math.Min(size, value.Length));
        }

        /// <summary>
        /// Reads size bytes at startIndex, most significant first, and advances startIndex by size.
        /// </summary>
        private static ulong ReadBigEndian(byte[] value, ref int startIndex, int size)
        {
            CheckStartIndexAndLength(value, startIndex, size);
            ulong result = 0;

            for (var i = 0; i < size; i++)
            {
                result = (result << 8) | value[startIndex + i];
            }

            startIndex += size;
            return result;
        }

        /// <summary>
        /// Reads the first size bytes, least significant first; a shorter array is read whole.
        /// </summary>
        private static ulong ReadLittleEndian(byte[] value, int size)
        {
            var startIndex = 0;
            return ReadLittleEndian(value, ref startIndex, Math.Min(size, value.Length));
        }

        /// <summary>
        /// Reads size bytes at startIndex, least significant first, and advances startIndex by size.
        /// </summary>
        private static ulong ReadLittleEndian(byte[] value, ref int startIndex, int size)
        {
            CheckStartIndexAndLength(value, startIndex, size);
            ulong result = 0;

            for (var i = size - 1; i >= 0; i--)
            {
                result = (result << 8) | value[startIndex + i];
            }

            startIndex += size;
            return result;
        }

        /// <summary>
        /// Writes value big-endian into this array at startIndex (same as value.ToByteArrayBigEndian(destination, ref startIndex)).
        /// </summary>
        public static void ToByteArrayBigEndian(this byte[] destination, ushort value, ref int startIndex)
        {
            value.ToByteArrayBigEndian(destination, ref startIndex);
        }

        public static void ToByteArrayBigEndian(this byte[] destination, short value, ref int startIndex)
        {
            ((ushort)value).ToByteArrayBigEndian(destination, ref startIndex);
        }

        public static void ToByteArrayBigEndian(this byte[] destination, uint value, ref int startIndex)
        {
            value.ToByteArrayBigEndian(destination, ref startIndex);
        }

        public static void ToByteArrayBigEndian(this byte[] destination, int value, ref int startIndex)
        {
            value.ToByteArrayBigEndian(destination, ref startIndex);
        }

        public static bool ToBoolean(this byte[] value)
        {
            var startIndex = 0;
            return ToBoolean(value, ref startIndex);
        }

        /// <summary>
        /// Reads one byte at startIndex (non-zero is true) and advances startIndex by 1.
        /// </summary>
        public static bool ToBoolean(this byte[] value, ref int startIndex)
        {
            CheckStartIndexAndLength(value, startIndex, 1);
            return value[startIndex++] != 0;
        }

        #endregion

        #region Sub-arrays

        /// <summary>
        /// Returns a copy of length bytes from startIndex and advances startIndex by length.
        /// </summary>
        public static byte[] ToByteArray(this byte[] value, ref int startIndex, int length)
        {
            CheckStartIndexAndLength(value, startIndex, length);
            var result = new byte[length];
            Array.Copy(value, startIndex, result, 0, length);
            startIndex += length;
            return result;
        }

        /// <summary>
        /// Copies the whole array into destination at startIndex and advances startIndex by its length.
        /// </summary>
        public static void ToByteArray(this byte[] value, byte[] destination, ref int startIndex)
        {
            CheckStartIndexAndLength(destination, startIndex, value.Length);
            Array.Copy(value, 0, destination, startIndex, value.Length);
            startIndex += value.Length;
        }

        /// <summary>
        /// The array followed by zero bytes up to length: { 0x0F, 0x1F } padded to 4 gives { 0x0F,
        /// 0x1F, 0, 0 }. A longer array is returned as a copy, unchanged.
        /// </summary>
        public static byte[] ToByteArrayPadded(this byte[] value, int length)
        {
            var result = new byte[Math.Max(length, value.Length)];
            Array.Copy(value, result, value.Length);
            return result;
        }

        /// <summary>
        /// Writes the array into destination at startIndex, followed by zero bytes up to the next
        /// multiple of alignment (5 bytes aligned to 2 take 6), and advances startIndex past them.
        /// </summary>
        public static void ToByteArrayPadded(this byte[] value, byte[] destination, ref int startIndex, int alignment)
        {
            var length = value.Length + (alignment - value.Length % alignment) % alignment;
            ToByteArrayPadded(value, length).ToByteArray(destination, ref startIndex);
        }

        /// <summary>
        /// True when the whole array is zero.
        /// </summary>
        public static bool ConsistsOfZeros(this byte[] value)
        {
            return ConsistsOfZeros(value, 0, value.Length);
        }

        /// <summary>
        /// True when the first length bytes are zero.
        /// </summary>
        public static bool ConsistsOfZeros(this byte[] value, int length)
        {
            return ConsistsOfZeros(value, 0, length);
        }

        /// <summary>
        /// True when the length bytes from startIndex are zero.
        /// </summary>
        public static bool ConsistsOfZeros(this byte[] value, int startIndex, int length)
        {
            CheckStartIndexAndLength(value, startIndex, length);

            for (var i = startIndex; i < startIndex + length; i++)
            {
                if (value[i] != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same bytes in the same order; two nulls are equal.
        /// </summary>
        public static bool IsEqual(this IEnumerable<byte> value, IEnumerable<byte> other)
        {
            if (value == null || other == null)
            {
                return value == null && other == null;
            }

            return value.SequenceEqual(other);
        }

        #endregion

        #region Strings

        /// <summary>
        /// One character per byte through the ISO 8859-1 table.
        /// </summary>
        public static string ToAsciiString(this byte[] value)
        {
            return ToAsciiString(value, StringEncoding.Iso8859_1);
        }

        /// <summary>
        /// One character per byte through the table of encoding; the Unicode encodings (UTF8,
        /// Unicode, Utf16BE) are decoded as such.
        /// </summary>
        public static string ToAsciiString(this byte[] value, StringEncoding encoding)
        {
            var textEncoding = GetUnicodeEncoding(encoding);

            if (textEncoding != null)
            {
                return textEncoding.GetString(value);
            }

            var text = new StringBuilder(value.Length);

            foreach (var b in value)
            {
                text.Append(StringConverter.GetUnicodeCharacter(b, encoding));
            }

            return text.ToString();
        }

        /// <summary>
        /// Reads the text written by ToAsciiByteArrayEven: the bytes up to the first zero (the
        /// padding or terminator), or all of them.
        /// </summary>
        public static string ToAsciiStringEven(this byte[] value, StringEncoding encoding)
        {
            var length = 0;
            var step = encoding == StringEncoding.Unicode || encoding == StringEncoding.Utf16BE ? 2 : 1;

            while (length + step <= value.Length && !ConsistsOfZeros(value, length, step))
            {
                length += step;
            }

            return ToAsciiString(Take(value, length), encoding);
        }

        /// <summary>
        /// Reads the text at startIndex up to its terminating zero and advances startIndex past
        /// the zero (or to the end of the array when there is none).
        /// </summary>
        public static string ToAsciiStringZeroTerminated(this byte[] value, StringEncoding encoding, ref int startIndex)
        {
            var step = encoding == StringEncoding.Unicode || encoding == StringEncoding.Utf16BE ? 2 : 1;
            var end = startIndex;

            while (end + step <= value.Length && !ConsistsOfZeros(value, end, step))
            {
                end += step;
            }

            var text = ToAsciiString(ToByteArray(value, ref startIndex, end - startIndex), encoding);
            startIndex = Math.Min(value.Length, startIndex + step);
            return text;
        }

        /// <summary>
        /// UTF-16 big-endian text: { 0x00, 0x41 } gives "A".
        /// </summary>
        public static string ToUnicodeStringBigEndian(this byte[] value)
        {
            if (value == null)
            {
                return null;
            }

            return Encoding.BigEndianUnicode.GetString(value);
        }

        private static byte[] Take(byte[] value, int length)
        {
            var startIndex = 0;
            return ToByteArray(value, ref startIndex, length);
        }

        /// <summary>
        /// The text encoding of the names that are no one-byte table, else null.
        /// </summary>
        private static Encoding GetUnicodeEncoding(StringEncoding encoding)
        {
            switch (encoding)
            {
                case StringEncoding.UTF8:
                    return Encoding.UTF8;
                case StringEncoding.Unicode:
                    return Encoding.Unicode;
                case StringEncoding.Utf16BE:
                    return Encoding.BigEndianUnicode;
                default:
                    return null;
            }
        }

        #endregion
    }
}

/*
 * Extension methods that turn strings into byte arrays: hex text into bytes, text into one byte
 * per character through StringConverter's per-encoding tables, and text into UTF-16 big-endian.
 * Several string hash functions sit alongside them. The ref startIndex overloads write into a
 * caller's buffer at startIndex and advance it past the written bytes, so several values can be
 * packed in sequence. The escaped writer and GetNumberOfBytesZeroTerminatedAndEscaped scan escapes
 * with the same rule, so the count matches what the writer emits.
 */
namespace Symelor.Shared.Common.Extensions
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;

    public static class StringExtensions
    {
        /// <summary>
        /// Compared against a lowercased two-character slice, so both \x and \X match.
        /// </summary>
        private static readonly string EscapeSequence = @"\x";

        /// <summary>
        /// Converts two hex digits per byte; letters of either case are accepted, and empty input
        /// yields an empty array. "ABC" becomes {0x0A, 0xBC}.
        /// </summary>
        public static byte[] ToHexByteArray(this string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value", "The string must not be null.");
            }

            if (!Regex.IsMatch(value.ToUpperInvariant(), "^[0-9A-F]*$"))
            {
                throw new ArgumentOutOfRangeException("value", "Only hexadecimal characters are allowed (0..9 and A..F).");
            }

            // If number of characters is uneven add up a leading zero so we can process it in chunks of 2 characters in the loop below
            if (value.Length % 2 != 0)
            {
                value = "0" + value;
            }

            var arrResult = new byte[value.Length / 2];

            for (var i = 0; i < (value.Length / 2); i++)
            {
                var byteValue = value.Substring(i * 2, 2);
                arrResult[i] = Convert.ToByte(byteValue, 16);
            }

            return arrResult;
        }

        /// <summary>
        /// One byte per character through the ISO 8859-1 table.
        /// </summary>
        public static byte[] ToAsciiByteArray(this string value)
        {
            return value.ToAsciiByteArray(StringEncoding.Iso8859_1);
        }

        /// <summary>
        /// Writes one output byte per UTF-16 char through StringConverter; characters missing from
        /// the table become '?'.
        /// </summary>
        public static byte[] ToAsciiByteArray(this string value, StringEncoding encoding)
        {
            var bytes = new byte[value.Length];
            var j = 0;

            foreach (var unicode in value)
            {
                bytes[j] = StringConverter.GetAsciiCharacter(unicode, encoding);
                j++;
            }

            return bytes;
        }

        /// <summary>
        /// Always returns length bytes. Longer strings are cut after length characters and shorter
        /// ones are padded with zero bytes, so "abc" with length 5 gives a, b, c, 0, 0.
        /// </summary>
        public static byte[] ToAsciiByteArrayFixLength(this string value, StringEncoding encoding, int length)
        {
            var bytes = new byte[length];
            var j = 0;

            foreach (var unicode in value)
            {
                if (j < length)
                {
                    bytes[j] = StringConverter.GetAsciiCharacter(unicode, encoding);
                }

                j++;
            }

            return bytes;
        }

        public static byte[] ToAsciiByteArrayZeroTerminated(this string value, StringEncoding encoding)
        {
            var bytes = new byte[value.Length + 1];
            var j = 0;

            foreach (var unicode in value)
            {
                bytes[j] = StringConverter.GetAsciiCharacter(unicode, encoding);
                j++;
            }

            bytes[bytes.Length - 1] = 0;

            return bytes;
        }

        /// <summary>
        /// Writes value.Length + 1 bytes from startIndex and leaves startIndex just past the
        /// terminating zero, so further writes can follow in the same buffer.
        /// </summary>
        public static void ToAsciiByteArrayZeroTerminated(this string value, StringEncoding encoding, byte[] destination, ref int startIndex)
        {
            ByteArrayExtensions.CheckStartIndexAndLength(destination, startIndex, value.Length + 1);

            foreach (var unicode in value)
            {
                destination[startIndex] = StringConverter.GetAsciiCharacter(unicode, encoding);
                startIndex++;
            }

            destination[startIndex] = 0;
            startIndex++;
        }

        /// <summary>
        /// Turns each \xHH into the raw byte HH and maps the other characters through the table.
        /// "A\x41B" writes A, 0x41, B, 0: four bytes, the same count
        /// GetNumberOfBytesZeroTerminatedAndEscaped returns.
        /// </summary>
        public static void ToAsciiByteArrayZeroTerminatedAndEscaped(this string value, StringEncoding encoding, byte[] destination, ref int startIndex)
        {
            ByteArrayExtensions.CheckStartIndexAndLength(destination, startIndex, value.GetNumberOfBytesZeroTerminatedAndEscaped());

            for (var characterIndex = 0; characterIndex < value.Length; characterIndex++)
            {
                // An escape is taken only when four characters remain from this position; a
                // shorter trailing \x is written as plain characters.
                if (((characterIndex + 4) <= value.Length) && (value.Substring(characterIndex, 2).ToLower() == StringExtensions.EscapeSequence))
                {
                    var hexCode = value.Substring(characterIndex + 2, 2);
                    // byte.Parse throws FormatException when the two characters after the prefix
                    // are not hex digits.
                    destination[startIndex] = byte.Parse(hexCode, NumberStyles.HexNumber);
                    startIndex++;
                    // Together with the loop increment, this skips all four characters of the
                    // escape.
                    characterIndex += 3;
                }
                else
                {
                    destination[startIndex] = StringConverter.GetAsciiCharacter(value[characterIndex], encoding);
                    startIndex++;
                }
            }

            destination[startIndex] = 0;
            startIndex++;
        }

        public static byte[] ToAsciiByteArrayEven(this string value, StringEncoding encoding)
        {
            // An odd length gets one trailing zero byte so the array length is even: "abc" gives 4
            // bytes.
            var bytes = new byte[value.Length + (value.Length % 2)];
            var j = 0;

            foreach (var unicode in value)
            {
                bytes[j] = StringConverter.GetAsciiCharacter(unicode, encoding);
                j++;
            }

            return bytes;
        }

        public static byte[] ToAsciiByteArrayEvenZeroTerminated(this string value, StringEncoding encoding)
        {
            byte[] bytes;

            // Sizes the array to hold the terminator at an even length: "ab" gets a, b, 0, 0 and
            // "abc" gets a, b, c, 0.
            if ((value.Length % 2) == 0)
            {
                bytes = new byte[value.Length + 2];
            }
            else
            {
                bytes = new byte[value.Length + 1];
            }

            int startIndex = 0;
            ToAsciiByteArrayZeroTerminated(value, encoding, bytes, ref startIndex);

            return bytes;
        }

        /// <summary>
        /// Scans with the same four-character rule as the escaped writer; each escape counts as one
        /// byte, and one byte is added for the terminator.
        /// </summary>
        public static int GetNumberOfBytesZeroTerminatedAndEscaped(this string value)
        {
            int numberOfBytes = 0;

            for (var characterIndex = 0; characterIndex < value.Length; characterIndex++)
            {
                if (((characterIndex + 4) <= value.Length) && (value.Substring(characterIndex, 2).ToLower() == StringExtensions.EscapeSequence))
                {
                    characterIndex += 3;
                }

                numberOfBytes++;
            }

            return numberOfBytes + 1;
        }

        /// <summary>
        /// For non-empty text, returns two bytes per UTF-16 char, high byte first.
        /// </summary>
        public static byte[] ToUnicodeByteArrayBigEndian(this string value)
        {
            if (value == null)
            {
                return null;
            }

            if (value == string.Empty)
            {
                return new byte[0];
            }

            return Encoding.BigEndianUnicode.GetBytes(value);
        }

        /// <summary>
        /// Hashes characters two at a time into two running values, hash1 from even positions and
        /// hash2 from odd ones, and combines them at the end with the fixed multiplier. A fixed
        /// pointer to a string ends in '\0', so hashing stops at the first '\0', even one inside
        /// the string.
        /// </summary>
        public static unsafe int GetHashCodeFramework20(this string value)
        {
            fixed (char* textPtr = value)
            {
                int hash1 = 5381;
                int hash2 = hash1;
                char* chPtr = textPtr;
                int ch;
                while ((ch = *chPtr) != 0)
                {
                    hash1 = ((hash1 << 5) + hash1 ^ ch);
                    ch = chPtr[1];
                    if (ch == 0)
                    {
                        break;
                    }
                    hash2 = ((hash2 << 5) + hash2 ^ ch);
                    chPtr += 2;
                }
                return (hash1 + (hash2 * 1566083941));
            }
        }

        /// <summary>
        /// Uses the char-pair loop of GetHashCodeFramework20 when
        /// WinOsChecker.Is64BitOperatingSystem is true, and otherwise an int-based loop with a
        /// different seed, so the same string hashes differently on the two kinds of system.
        /// </summary>
        public static unsafe int GetHashCodeFramework20PlatformDependent(this string value)
        {
            fixed (char* textPtr = value)
            {
                var hash1 = 0;
                if (WinOsChecker.Is64BitOperatingSystem)
                {
                    hash1 = 5381;
                }
                else
                {
                    hash1 = (5381 << 16) + 5381;
                }

                var hash2 = hash1;

                if (WinOsChecker.Is64BitOperatingSystem)
                {
                    char* c = textPtr;
                    int ch;
                    while ((ch = *c) != 0)
                    {
                        hash1 = ((hash1 << 5) + hash1 ^ ch);
                        ch = c[1];
                        if (ch == 0)
                        {
                            break;
                        }
                        hash2 = ((hash2 << 5) + hash2 ^ ch);
                        c += 2;
                    }
                }
                else
                {
                    // Reads the chars as 32-bit ints, two chars per int, covering four chars per
                    // iteration; length counts down by 4, and the loop stops after updating hash1
                    // once two or fewer chars remain.
                    int* numPtr = (int*)textPtr;
                    for (int length = value.Length; length > 0; length -= 4)
                    {
                        hash1 = (((hash1 << 5) + hash1) + (hash1 >> 0x1b)) ^ numPtr[0];
                        if (length <= 2)
                        {
                            break;
                        }
                        hash2 = (((hash2 << 5) + hash2) + (hash2 >> 0x1b)) ^ numPtr[1];
                        numPtr += 2;
                    }
                }

                return (hash1 + (hash2 * 1566083941));
            }
        }

        /// <summary>
        /// Runs the int-based loop on a copy with a '\0' appended, so for an odd length the last
        /// int pairs the final char with that '\0'. A 5-char string reads chars 0-1 and 2-3, then
        /// char 4 with the '\0'.
        /// </summary>
        public static unsafe int GetHashCode32Bit(this string s)
        {
            fixed (char* str = (s + "\0").ToCharArray())
            {
                char* chPtr = str;
                int hash1 = (5381 << 16) + 5381;
                int hash2 = hash1;
                int* pint = (int*)chPtr;
                for (int len = s.Length; len > 0; len -= 4)
                {
                    hash1 = (((hash1 << 5) + hash1) + (hash1 >> 0x1b)) ^ pint[0];
                    if (len <= 2)
                    {
                        break;
                    }
                    hash2 = (((hash2 << 5) + hash2) + (hash2 >> 0x1b)) ^ pint[1];
                    pint += 2;
                }
                return (hash1 + (hash2 * 1566083941));
            }
        }

        public static int GetHashCodePlatformIndependent(this string value)
        {
            // Null and empty strings both give 0.
            if (string.IsNullOrEmpty(value) || value.Length == 0)
            {
                return 0;
            }

            // Polynomial hash seeded with the first char, with no platform dependence: "ab" gives
            // 97 * 31 + 98 = 3105.
            var hashCode = (int)value[0];

            for (var i = 1; i < value.Length; ++i)
            {
                hashCode = 31 * hashCode + value[i];
            }

            return hashCode;
        }
    }
}

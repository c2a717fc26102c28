/*
 * Maps between Unicode characters and single-byte codes for each StringEncoding, using tables read
 * lazily from embedded text resources. The first request for an encoding, through either getter,
 * loads its resource once and fills both the char-to-byte and byte-to-char dictionaries, so the
 * other direction needs no second load. The shared static lock guards the check-and-load, so
 * concurrent first calls load a table only once. Characters or codes absent from a table map to
 * '?'.
 */
namespace Symelor.Shared.Common.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;

    internal class StringConverter
    {
        static StringConverter()
        {
            lockObject = new object();

            UnicodeTables = new Dictionary<StringEncoding, Dictionary<char, byte>>();
            AsciiTables = new Dictionary<StringEncoding, Dictionary<byte, char>>();
        }

        private static object lockObject;

        private static Dictionary<StringEncoding, Dictionary<char, byte>> UnicodeTables { get; set; }

        private static Dictionary<StringEncoding, Dictionary<byte, char>> AsciiTables { get; set; }

        public static char GetUnicodeCharacter(byte asciiCode, StringEncoding encoding)
        {
            // Only the check-and-load and the table lookup run under the lock; reads of the loaded
            // table below it are not locked.
            Dictionary<byte, char> table;
            lock (lockObject)
            {
                if (!AsciiTables.ContainsKey(encoding))
                {
                    LoadTable(encoding);
                }
                table = AsciiTables[encoding];
            }

            if (table.ContainsKey(asciiCode))
            {
                return table[asciiCode];
            }
            return '?';
        }

        public static byte GetAsciiCharacter(char unicodeCharacter, StringEncoding encoding)
        {
            Dictionary<char, byte> table;
            lock (lockObject)
            {
                if (!UnicodeTables.ContainsKey(encoding))
                {
                    LoadTable(encoding);
                }
                table = UnicodeTables[encoding];
            }

            if (table.ContainsKey(unicodeCharacter))
            {
                return table[unicodeCharacter];
            }
            // 0x3f is the byte code of '?', matching the fallback of GetUnicodeCharacter.
            return 0x3f;
        }

        private static void LoadTable(StringEncoding encoding)
        {
            var resourceName = string.Format("Symelor.Shared.Common.Extensions.StringConversion.{0}.txt", encoding.ToString().ToUpperInvariant());
            // Iso8859_1, for example, becomes the resource suffix ISO8859-1.txt.
            resourceName = resourceName.Replace("_", "-");

            // If no resource has that name, the stream is null and the StreamReader constructor
            // throws. No table is then added, and the next call tries to load it again.
            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)))
            {
                var valueUnicodeList = new Dictionary<char, byte>();
                var valueAsciiList = new Dictionary<byte, char>();

                while (!reader.EndOfStream)
                {
                    var row = reader.ReadLine();

                    // if first two characters are '0x'
                    if (row.StartsWith("0x"))
                    {
                        // A row such as "0x41 0x0041" gives code 0x41 from characters 2-3, and the
                        // four hex digits after the next "0x" at or past index 4 give U+0041.
                        var code = byte.Parse(row.Substring(2, 2), NumberStyles.HexNumber);
                        var unicode = Convert.ToChar(ushort.Parse(row.Substring(row.IndexOf("0x", 4) + 2, 4), NumberStyles.HexNumber));
                        // Add throws on a repeated character or code, which leaves the encoding
                        // unloaded.
                        valueUnicodeList.Add(unicode, code);
                        valueAsciiList.Add(code, unicode);
                    }
                }

                UnicodeTables.Add(encoding, valueUnicodeList);
                AsciiTables.Add(encoding, valueAsciiList);
            }
        }
    }
}

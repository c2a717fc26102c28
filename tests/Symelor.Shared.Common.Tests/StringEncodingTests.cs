using System;
using System.Linq;
using Symelor.Shared.Common.Extensions;
using Xunit;

namespace Symelor.Shared.Common.Tests
{
    /// <summary>
    /// Device and file texts: one byte per character through the table the StringEncoding name
    /// selects, zero-terminated.
    /// </summary>
    public class StringEncodingTests
    {
        [Theory]
        [InlineData(StringEncoding.Iso8859_15, "Preis 5€", 0xA4)]
        [InlineData(StringEncoding.Latin2, "Łódź", 0xA3)]
        [InlineData(StringEncoding.Cyrillic1251, "Дверь", 0xC4)]
        [InlineData(StringEncoding.CodePage437, "Übung", 0x9A)]
        [InlineData(StringEncoding.UTF8, "Door 7", 0x44)]
        public void TextSurvivesTheRoundTripThroughItsTable(StringEncoding encoding, string text, byte firstByte)
        {
            var buffer = new byte[text.Length + 2];
            var index = 1;
            text.ToAsciiByteArrayZeroTerminated(encoding, buffer, ref index);
            Assert.Equal(buffer.Length, index);
            Assert.Equal(firstByte, buffer[encoding == StringEncoding.Iso8859_15 ? 8 : 1]);
            Assert.Equal(0, buffer[buffer.Length - 1]);

            index = 1;
            Assert.Equal(text, buffer.ToAsciiStringZeroTerminated(encoding, ref index));
            Assert.Equal(buffer.Length, index);
        }

        /// <summary>
        /// The table is looked up by the member name, and a value with several names may print
        /// as any of them, so every name needs its embedded table.
        /// </summary>
        [Fact]
        public void EveryEncodingNameHasItsTable()
        {
            var resources = typeof(StringEncoding).Assembly.GetManifestResourceNames();
            var missing = Enum.GetNames(typeof(StringEncoding))
                .Where(name => name != "Unicode" && name != "Utf16BE")
                .Where(name => !resources.Contains("Symelor.Shared.Common.Extensions.StringConversion." + name.ToUpperInvariant().Replace("_", "-") + ".txt"));
            Assert.Empty(missing);
        }

        [Fact]
        public void CharacterOutsideTheTableBecomesAQuestionMark()
        {
            Assert.Equal(new byte[] { 0x41, 0x3F }, "A€".ToAsciiByteArray(StringEncoding.Latin1));
            Assert.Equal("Door", new byte[] { 0x44, 0x6F, 0x6F, 0x72, 0x00 }.ToAsciiStringEven(StringEncoding.Iso8859_1));
        }
    }
}

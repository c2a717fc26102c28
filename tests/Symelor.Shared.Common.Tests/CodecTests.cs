/*
 * Tests the byte codecs, which write fixed-width integers into a buffer or read them back in big-
 * or little-endian order, and convert hex text, large decimals and padded records. Each call that
 * takes a ref index moves that index past the bytes it wrote or read, so a run of calls lays
 * fields end to end. A write that would not fit throws before changing the buffer or the index.
 */
using System;
using Symelor.Shared.Common.Extensions;
using Xunit;

namespace Symelor.Shared.Common.Tests
{
    /// <summary>
    /// The byte and number codecs the protocol and file layers build their frames with.
    /// </summary>
    public class CodecTests
    {
        [Fact]
        public void NumbersAreWrittenAndReadInTheirByteOrderAndAdvanceTheIndex()
        {
            // One byte is skipped, then fields of 2 + 4 + 4 bytes follow: 1 + 10 = 11, which is
            // exactly the buffer length, and byte 0 stays 0.
            var buffer = new byte[11];
            var index = 1;
            ((ushort)0x1234).ToByteArrayBigEndian(buffer, ref index);
            // Little-endian puts the least significant byte first, so 0x89ABCDEF lands as EF CD AB
            // 89.
            0x89ABCDEFu.ToByteArrayLittleEndian(buffer, ref index);
            (-2).ToByteArrayBigEndian(buffer, ref index);
            Assert.Equal(11, index);
            // The last four bytes are -2 in big-endian two's complement: FF FF FF FE.
            Assert.Equal(new byte[] { 0, 0x12, 0x34, 0xEF, 0xCD, 0xAB, 0x89, 0xFF, 0xFF, 0xFF, 0xFE }, buffer);

            // Resetting to the same start offset reads the three fields back in the order they
            // were written.
            index = 1;
            Assert.Equal(0x1234, buffer.ToUInt16BigEndian(ref index));
            Assert.Equal(0x89ABCDEFu, buffer.ToUInt32LittleEndian(ref index));
            Assert.Equal(-2, buffer.ToInt32BigEndian(ref index));
            Assert.Equal(11, index);

            // Little-endian reads 12 34 with the 0x34 byte as the high one, giving 0x3412.
            Assert.Equal(0x3412, new byte[] { 0x12, 0x34 }.ToUInt16LittleEndian());
            // A field shorter than the number is read whole.
            Assert.Equal(0x1234u, new byte[] { 0x12, 0x34 }.ToUInt32BigEndian());
        }

        [Fact]
        public void WritingPastTheEndThrowsAndWritesNothing()
        {
            // At index 2 only one byte remains, but a ushort needs two.
            var buffer = new byte[3];
            var index = 2;
            Assert.Throws<ArgumentOutOfRangeException>(() => ((ushort)0x1234).ToByteArrayBigEndian(buffer, ref index));
            Assert.Equal(new byte[3], buffer);
            Assert.Equal(2, index);
        }

        [Fact]
        public void ByteArraysAndTextsConvertBothWays()
        {
            // Each pair of hex digits becomes one byte, and the leading zero is kept, so "0ABC"
            // gives 0x0A, 0xBC.
            var data = "0ABC".ToHexByteArray();
            Assert.Equal(new byte[] { 0x0A, 0xBC }, data);
            Assert.Equal("0ABC", data.ToHexStringBigEndian());
            Assert.Equal("BC0A", data.ToHexStringLittleEndian());

            // A 10-byte card number read as one big-endian number and written back.
            var cid = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x01, 0x00, 0x01 };
            // Only the last three bytes are non-zero: 0x010001 = 65536 + 1 = 65537.
            Assert.Equal(65537m, cid.ToDecimalBigEndian());
            // Leading zero bytes are dropped on the way back, so three bytes remain.
            Assert.Equal(new byte[] { 0x01, 0x00, 0x01 }, 65537m.ToByteArrayBigEndian());

            // A record's data is padded to an even length.
            var record = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            var index = 1;
            // Five bytes are padded to six with one zero, and the index moves 1 + 6 = 7. The 0xFF
            // at position 7 is left alone.
            new byte[] { 1, 2, 3, 4, 5 }.ToByteArrayPadded(record, ref index, 2);
            Assert.Equal(7, index);
            Assert.Equal(new byte[] { 0xFF, 1, 2, 3, 4, 5, 0, 0xFF }, record);
        }
    }
}

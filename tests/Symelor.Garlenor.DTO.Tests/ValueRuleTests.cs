/*
 * Checks the value rules the card codecs depend on, one rule per test, against fixed expected
 * values. UIDs are compared as numbers and written right-aligned into a ten-byte field. Timestamps
 * count seconds from the start of 2000 and reject dates outside their range. A validation stamp
 * packs a date to the hour. The CRC helpers are checked against the usual "123456789" check input
 * and against a one-bit change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Shared.Common.Timing;
using Xunit;

namespace Symelor.Garlenor.DTO.Tests
{
    /// <summary>
    /// The value rules the card codecs rest on: UID comparison, time conversions and checksums.
    /// </summary>
    public class ValueRuleTests
    {
        [Fact]
        public void Uid_ComparesByNumberAndWritesTheTenByteField()
        {
            // The dashes are accepted in the hex text. 0x0F1F2F12 is 253701906 in decimal, which
            // is the value the decimal string check expects below.
            var uid = new UID("0F-1F-2F-12");

            // Two leading zero bytes do not change the value, so a six-byte UID equals the
            // four-byte one parsed from text.
            Assert.Equal(new UID(new byte[] { 0, 0, 0x0F, 0x1F, 0x2F, 0x12 }), uid);
            Assert.True(uid == new UID("0F1F2F12"));
            Assert.True(uid != new UID("0F1F2F13"));
            // The five-byte "0100000000" is 2^32, so it is larger than any four-byte value and the
            // comparison is below zero.
            Assert.True(uid.CompareTo(new UID("0100000000")) < 0);
            Assert.True(uid.CompareTo(new UID("0F1F2F11")) > 0);
            Assert.Equal("0F1F2F12", uid.ValueAsString);
            Assert.Equal("253701906", uid.ValueAsDecimalString);

            byte[] field = new byte[12];
            int index = 1;
            uid.Serialize(field, ref index);
            // The serializer always writes ten bytes, so starting at index 1 it leaves the index
            // at 11.
            Assert.Equal(11, index);
            // The value is right-aligned in the ten bytes, with seven zero bytes first. Field
            // bytes 0 and 11 lie outside the write and stay zero.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0x0F, 0x1F, 0x2F, 0x12, 0 }, field);
        }

        [Fact]
        public void TimeStamp_CountsSecondsSince2000AndRefusesOtherDates()
        {
            TimeStamp timeStamp = new DateTime(2000, 1, 2, 0, 0, 1);

            // One day after 2000-01-01 00:00:00 plus one second gives 86400 + 1 = 86401.
            Assert.Equal(86401u, timeStamp.TotalSeconds);
            Assert.Equal(new DateTime(2000, 1, 2, 0, 0, 1), (DateTime)new TimeStamp(86401u));
            Assert.Equal(new DateTime(2099, 12, 31, 23, 59, 59), TimeStamp.MaxValue.RepresentedDateTime);
            // The day before 2000 lies below the range, and one second past MaxSeconds lies above
            // it, so both constructors throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => new TimeStamp(new DateTime(1999, 12, 31)));
            Assert.Throws<ArgumentOutOfRangeException>(() => new TimeStamp(TimeStamp.MaxSeconds + 1));
        }

        [Fact]
        public void CardLinkDateTime_RefusesInvalidDatesAndKeepsTheStampToTheHour()
        {
            // February 30 does not exist, so TryParse returns false and leaves the out value null
            // instead of rolling the date over.
            Assert.False(CardLinkDateTime.TryParse(2031, 2, 30, 0, 0, 0, out CardLinkDateTime invalid));
            Assert.Null(invalid);
            Assert.True(CardLinkDateTime.MinDateTime.Equals(new DateTime(2000, 1, 1)));

            // year-2000 in 7 bits, month 4, day 5, hour 5 bits, low byte first.
            byte[] stamp = CardLinkBaseAccessAndTemporaryMaster.GetValidationStamp(new CardLinkDateTime(2127, 12, 31, 23, 59, 0));
            // 2127 - 2000 = 127, month 12, day 31 and hour 23 pack to 0x1FF3F7. The 59 minutes are
            // dropped.
            Assert.Equal(new byte[] { 0xF7, 0xF3, 0x1F }, stamp);
        }

        [Fact]
        public void CommunicationTechnology_PersonalManualInputReportsNoIso14443()
        {
            // The personal manual-input value must not contain either ISO 14443 type bit.
            Assert.False(CommunicationTechnology.ManualInputPersonal.HasFlag(CommunicationTechnology.Iso14443A));
            Assert.False(CommunicationTechnology.ManualInputPersonal.HasFlag(CommunicationTechnology.Iso14443B));
        }

        [Fact]
        public void Crc_ChecksumsMatchTheirStandardsAndDetectChanges()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");

            // The CRC-32 of the check input is given low byte first.
            Assert.Equal(new byte[] { 0x26, 0x39, 0xF4, 0xCB }, Crc.GetCrc32(check));
            Assert.Equal(new List<byte> { 0x6E, 0x90 }, Crc.CalculateChecksum(new List<byte>(check), 0xFFFF));

            List<byte> withChecksum = Crc.AppendChecksum(new List<byte>(check), 0xFFFF);
            // The appended checksum is the two bytes after the nine data bytes, at index 9.
            Assert.True(Crc.VerifyChecksum(new List<byte>(check), withChecksum.GetRange(9, 2), 0xFFFF));
            // Changing the lowest bit of the expected checksum is enough for verification to fail.
            Assert.False(Crc.VerifyChecksum(new List<byte>(check), new List<byte> { 0x6E, 0x91 }, 0xFFFF));

            byte crc8 = Crc.CreateCrc(check);
            Assert.True(Crc.CheckCrc(crc8, check));
            // Flipping one bit of a data byte must make the stored CRC-8 fail the check.
            check[4] ^= 0x01;
            Assert.False(Crc.CheckCrc(crc8, check));
        }
    }
}

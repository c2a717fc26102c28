// Stand-in for the desk card reader, continued: segments created and removed on the card in the
// field (C5, C6) and the reader's master data store (C3, C4, parameter object 0x11).
using System.Collections.Generic;
using System.Linq;

namespace Symelor.Stubs.CardReader
{
    public sealed partial class DeskReaderStub
    {
        private const byte AnySegment = 0x00;
        private const byte UnknownSegment = 0xFF;
        private const byte UndefinedSegment = 0x17;
        private const byte MasterDataOid = 0x11;
        private const int MasterDataRecords = 30;
        private const int TemporaryMasterDataRecords = 20;

        private static bool IsAnyType(byte searchType) => searchType == AnySegment || searchType == UnknownSegment;

        /// <summary>A removed segment keeps its place (and number) until no segment follows it.</summary>
        private static bool IsDeleted(StubSegment segment) => segment.Type == AnySegment && segment.Stamp.Length == 0;

        /// <summary>
        /// C5 segNo type len data: a GAM/IAM/XAM is (orgLevelEnabled FL stampLen stamp), a data
        /// segment (0 enc roLen(2) wholeRo keyLen dataLen(2) stampLen stamp count data); the new
        /// segment is appended, selected, and holds dataLen bytes (the rest of the data follows by C1).
        /// </summary>
        private List<byte> AddSegment(byte[] r)
        {
            if (!_selected)
            {
                return new List<byte> { 0xC5, 0x40, 0x00 };
            }

            byte type = r[2];
            var d = r.Skip(4).ToArray();
            var segment = new StubSegment { Type = type };
            if (type <= 0x04)
            {
                // A SAM has launchLen ewpLen ewpAdr(2) ewpAdrMim(2) shadow mode before its stampLen.
                int stampLengthAt = type == 0x02 ? 10 : 2;
                segment.FunctionLevel = d[1];
                segment.Stamp = d.Skip(stampLengthAt + 1).Take(d[stampLengthAt]).ToArray();
            }
            else
            {
                segment.Encryption = d[1];
                segment.FunctionLevel = 1;
                int dataLength = (d[6] << 8) | d[7];
                segment.Stamp = d.Skip(9).Take(d[8]).ToArray();
                int count = d[9 + d[8]];
                segment.Data = d.Skip(10 + d[8]).Take(count).Concat(new byte[System.Math.Max(dataLength - count, 0)]).ToList();
            }

            int used = Card.Segments.Sum(s => s.Stamp.Length + s.Data.Count);
            if (used + segment.Stamp.Length + segment.Data.Count > Card.ApplicationStorageSize)
            {
                return new List<byte> { 0xC5, 0x71, 0x00 };
            }

            Card.Segments.Add(segment);
            _segment = segment;
            return new List<byte> { 0xC5, 0x00, (byte)Card.Segments.Count };
        }

        /// <summary>C6 segNo: the segment is removed; removed segments at the end free their space.</summary>
        private List<byte> RemoveSegment(byte number)
        {
            if (!_selected || number < 1 || number > Card.Segments.Count || IsDeleted(Card.Segments[number - 1]))
            {
                return new List<byte> { 0xC6, 0x70 };
            }

            var segment = Card.Segments[number - 1];
            segment.Type = AnySegment;
            segment.Stamp = new byte[0];
            segment.Data = new List<byte>();
            while (Card.Segments.Count > 0 && IsDeleted(Card.Segments[Card.Segments.Count - 1]))
            {
                Card.Segments.RemoveAt(Card.Segments.Count - 1);
            }

            _segment = null;
            return new List<byte> { 0xC6, 0x00 };
        }

        /// <summary>
        /// C3: the selected segment becomes a temporary master data record (1..20): valid txpType
        /// segType FL orgLevelEnabled stampLen stamp, zone at 18..19. 02 with its number when the
        /// stamp is stored already, 01 when the store is full.
        /// </summary>
        private List<byte> AddMasterData()
        {
            if (_segment == null)
            {
                return new List<byte> { 0xC3, 0x50, 0x00 };
            }

            var record = new byte[20];
            record[0] = 0x01;
            record[1] = Card.TxpType;
            record[2] = _segment.Type;
            record[3] = _segment.FunctionLevel;
            record[4] = 0x01;
            record[5] = (byte)System.Math.Min(_segment.Stamp.Length, 12);
            _segment.Stamp.Take(12).ToArray().CopyTo(record, 6);

            int free = 0;
            for (byte i = 1; i <= TemporaryMasterDataRecords; i++)
            {
                if (Parameters.TryGetValue(Key(MasterDataOid, i), out var stored) && stored[0] == 0x01)
                {
                    if (stored.Take(18).SequenceEqual(record.Take(18)))
                    {
                        return new List<byte> { 0xC3, 0x02, i };
                    }
                }
                else if (free == 0)
                {
                    free = i;
                }
            }

            if (free == 0)
            {
                return new List<byte> { 0xC3, 0x01, 0x00 };
            }

            Parameters[Key(MasterDataOid, (byte)free)] = record;
            return new List<byte> { 0xC3, 0x00, (byte)free };
        }

        /// <summary>C4 n: the record becomes invalid; 01 for a number without a record.</summary>
        private List<byte> DeleteMasterData(byte number)
        {
            if (!Parameters.TryGetValue(Key(MasterDataOid, number), out var stored) || stored[0] != 0x01)
            {
                return new List<byte> { 0xC4, 0x01 };
            }

            Parameters[Key(MasterDataOid, number)] = new byte[stored.Length];
            return new List<byte> { 0xC4, 0x00 };
        }

        /// <summary>An unused master data record (1..30) reads as an invalid, empty record.</summary>
        private static bool TryGetEmptyRecord(byte oid, byte index, out byte[] value)
        {
            value = oid == MasterDataOid && index >= 1 && index <= MasterDataRecords ? new byte[20] : null;
            return value != null;
        }
    }
}

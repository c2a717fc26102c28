/*
 * Converts between the blacklist collection and the block's element list. The constructor given
 * data lets the base parse the elements, then decodes every FT_PRIME_BLACKLIST element into
 * entries. Building BinaryData refreshes the collection, encodes it into one such element, lets
 * the base serialize all elements and stores a hash of the result for DataHash.
 */
using System;

using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.Kabafile
{
    /// <summary>
    /// Block 0x1008 with the blacklisted UIDs in one FT_PRIME_BLACKLIST element of 8-byte
    /// entries: 4-byte UID, day, month, 16-bit year of expiry. A date of all zeros means the entry
    /// never expires.
    /// </summary>
    internal class BlockActBlacklist : BlockBase
    {
        private const int EntryLength = 8;
        private BlacklistCollection _Blacklist;

        internal BlacklistCollection Blacklist
        {
            get { return _Blacklist; }
            set { _Blacklist = value; }
        }

        /// <summary>
        /// Expired entries are removed from the list before it is written.
        /// </summary>
        public override byte[] BinaryData
        {
            get
            {
                int i = 0;
                _Blacklist.Refresh();
                // Eight bytes per entry, e.g. three entries give a 24-byte value; an empty list
                // gives an empty element.
                byte[] values = new byte[_Blacklist.Count * EntryLength];
                foreach (BlacklistEntry entry in _Blacklist)
                {
                    SystemLib.UIntToArray(values, ref i, entry.Uid.PrimeValue);
                    DateTime? expiration = entry.ExpirationDate;
                    SystemLib.ByteToArray(values, ref i, (byte)(expiration.HasValue ? expiration.Value.Day : 0));
                    SystemLib.ByteToArray(values, ref i, (byte)(expiration.HasValue ? expiration.Value.Month : 0));
                    // Only the date part of the expiry is kept, with the year in 16 bits.
                    SystemLib.UShortToArray(values, ref i, (ushort)(expiration.HasValue ? expiration.Value.Year : 0));
                }
                _BlockElementList.AddUnique(new BlockElement(FT_PRIME_BLACKLIST, values));

                byte[] data = base.BinaryData;
                // The hash is taken from the same bytes that are returned, so DataHash matches the
                // last serialized form.
                _DataHash = CreateHash(data);
                return data;
            }
        }

        internal override string DataHash => _DataHash;

        internal BlockActBlacklist(byte[] data) : base(FT_ACT_BLACKLIST, data)
        {
            this._Blacklist = new BlacklistCollection();
            this.StreamToProperties();
        }

        internal BlockActBlacklist() : base(FT_ACT_BLACKLIST)
        {
            this._Blacklist = new BlacklistCollection();
        }

        protected override void StreamToProperties()
        {
            base.StreamToProperties();
            byte[] values = null;
            foreach (BlockElement element in _BlockElementList)
            {
                if (element.Tag != FT_PRIME_BLACKLIST)
                {
                    continue;
                }
                element.GetVal(ref values);
                int i = 0;
                // Entries are read while eight bytes remain, and leftover bytes are ignored, e.g.
                // 20 bytes give two entries.
                while (i + EntryLength <= values.Length)
                {
                    Uid uid = new Uid(SystemLib.ArrayToUInt(values, ref i));
                    int day = SystemLib.ArrayToByte(values, ref i);
                    int month = SystemLib.ArrayToByte(values, ref i);
                    int year = SystemLib.ArrayToUShort(values, ref i);
                    BlacklistEntry entry = new BlacklistEntry { Uid = uid };
                    // Only a zero day means no expiry; month and year are then ignored. Otherwise
                    // the bytes must form a real date, or the DateTime constructor throws.
                    entry.ExpirationDate = day == 0 ? (DateTime?)null : new DateTime(year, month, day);
                    // Several such elements all add to the same collection.
                    _Blacklist.Add(entry);
                }
            }
        }
    }
}

/*
 * Keeps a list of key entries, each with a master index and flags, and reads and writes them as
 * one tagged auth element. That element uses 6-byte records for TAG_AUTH and 5-byte records for
 * any other type. The data constructor parses at once: BlockBase splits the raw bytes into
 * elements, then StreamToProperties decodes the records and an optional part-structure count.
 * Reading BinaryData rebuilds the auth element from _AuthList, serializes the whole element list
 * through BlockBase and stores the SHA1 hex of the result in _DataHash. DataHash returns that
 * stored value, so it stays "00" until BinaryData has been read once.
 */
using System;

using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.Kabafile
{
    internal class BlockActUserAuthorisation : BlockBase
    {
        #region Variables
        private PrimeKeyCollection _AuthList;
        /// <summary>
        /// Tag of the auth element, and the switch between the two record formats. After parsing it
        /// is only TAG_AUTH or TAG_AUTH_ELOSTAR, because the offline and grouped variants are
        /// mapped onto these two.
        /// </summary>
        private UInt16 _AuthListType;
        /// <summary>
        /// When true, every written entry gets one shared index byte instead of its own
        /// MasterIndex.
        /// </summary>
        private Boolean _MasterBStructure;
        #endregion Variables
        #region Properties

        /// <summary>
        /// Stays -1 unless parsed data held a TAGG_AUTH_ELOSTAR_NBPARTSTRUCTURE element; nothing
        /// else sets it.
        /// </summary>
        public int CurrentUserNbPartStructure
        {
            get { return _CurrentUserNbPartStructure; }
        }

        public PrimeKeyCollection AuthList
        {
            get { return _AuthList; }
            set { _AuthList = value; }
        }

        public Boolean MasterBStructure
        {
            get { return _MasterBStructure; }
            set { _MasterBStructure = value; }
        }

        #endregion Properties

        #region Methods

        public override byte[] BinaryData
        {
            get
            {
                int i = 0;
                byte[] binData;
                byte[] hashBlock;

                // Records here are 6 bytes: the buffer size leaves four bytes for the UID ahead of
                // the index byte and the flags byte. Example: 3 entries give an 18-byte payload.
                if (_AuthListType == (ushort)Tags.TAG_AUTH)
                {
                    PrimeKeyCollection SortedCollection = _AuthList.SortedCollection;
                    binData = new Byte[SortedCollection.Count * 6];

                    foreach (KeyEntry Entry in SortedCollection)
                    {
                        SystemLib.UIntToArray(binData, ref i, Entry.UID.PrimeValue);

                        if (_MasterBStructure)
                        {
                            SystemLib.ByteToArray(binData, ref i, KeyEntry.MasterBStructureIndex);
                        }
                        else
                        {
                            SystemLib.ByteToArray(binData, ref i, Entry.MasterIndex);
                        }

                        SystemLib.ByteToArray(binData, ref i, Entry.Flags);
                    }

                    // AddUnique replaces any earlier element with this tag, so repeated reads do
                    // not pile up copies. Elements with other tags, such as ones kept from
                    // parsing, stay in the list and are serialized too.
                    _BlockElementList.AddUnique(new BlockElement(_AuthListType, binData));
                }
                else // TAG BLE
                {
                    // This branch runs for every type other than TAG_AUTH, including a block
                    // parsed from data with no auth element, where _AuthListType is still 0. It
                    // clears ActuatorUid on the list before taking the sorted view, and its
                    // records are 5 bytes: a three-byte UID, the index and the flags.
                    _AuthList.ActuatorUid = null;

                    PrimeKeyCollection SortedCollection = _AuthList.SortedCollection;
                    binData = new Byte[SortedCollection.Count * 5];

                    foreach (KeyEntry Entry in SortedCollection)
                    {
                        SystemLib.ThreeBytesToArray(binData, ref i, Entry.UID.ElostarValue);

                        if (_MasterBStructure)
                        {
                            // 240 is written for every entry in place of its MasterIndex.
                            SystemLib.ByteToArray(binData, ref i, 240);
                        }
                        else
                        {
                            SystemLib.ByteToArray(binData, ref i, Entry.MasterIndex);
                        }

                        SystemLib.ByteToArray(binData, ref i, Entry.Flags);
                    }

                    _BlockElementList.AddUnique(new BlockElement(_AuthListType, binData));
                }

                // base.BinaryData frames all elements under TAGG_USER_AUTH, and the hash covers
                // exactly those bytes.
                hashBlock = base.BinaryData;
                _DataHash = CreateHash(hashBlock);

                return hashBlock;
            }
        }

        internal override string DataHash
        {
            get
            {
                return _DataHash;
            }
        }
        #endregion Methods

        int _CurrentUserNbPartStructure = -1;

        /// <summary>
        /// Parses immediately, so data must be a run of well-formed tagged records or BlockBase
        /// throws FileException.
        /// </summary>
        public BlockActUserAuthorisation(byte[] data)
            : base((ushort)Tags.TAGG_USER_AUTH, data)
        {
            StreamToProperties();
        }
        /// <summary>
        /// Starts with an empty list and does no parsing; type becomes both the element tag and the
        /// record-format choice used in BinaryData.
        /// </summary>
        public BlockActUserAuthorisation(ushort type)
            : base((ushort)Tags.TAGG_USER_AUTH)
        {
            _AuthList = new PrimeKeyCollection();
            _AuthListType = type;
        }

        protected override void StreamToProperties()
        {
            // The base call must run first because it fills _BlockElementList from the raw bytes.
            base.StreamToProperties();
            _AuthList = new PrimeKeyCollection();
            KeyEntry Entry;
            byte[] data = null;
            // The index i is shared across all elements and is reset at the start of each one.
            int i = 0;
            ushort _CurrentUserNbPartStructureUSHORT = 0;

            foreach (BlockElement e in _BlockElementList)
            {
                i = 0;
                switch (e.Tag)
                {
                    case (ushort)Tags.TAG_AUTH:
                    case (ushort)Tags.TAG_AUTH_OFFLINE:
                        _AuthListType = (ushort)Tags.TAG_AUTH;
                        e.GetVal(ref data);
                        // Reads 6 bytes per pass; entries whose UID is zero are dropped, so they
                        // never reach the list.
                        while (i < data.Length)
                        {
                            Entry = new KeyEntry();
                            Entry.UID = new Uid(SystemLib.ArrayToUInt(data, ref i));
                            Entry.MasterIndex = SystemLib.ArrayToByte(data, ref i);
                            Entry.Flags = SystemLib.ArrayToByte(data, ref i);
                            if (Entry.UID.PrimeValue > 0)
                            {
                                _AuthList.Add(Entry);
                            }
                        }
                        break;
                    case (ushort)Tags.TAG_AUTH_ELOSTAR:
                    case (ushort)Tags.TAGG_AUTH_ELOSTAR:
                        _AuthListType = (ushort)Tags.TAG_AUTH_ELOSTAR;
                        e.GetVal(ref data);
                        // Only whole 5-byte records are read, so the even padding added by
                        // BlockElement is skipped. Example: one entry gives a 6-byte payload; the
                        // loop reads bytes 0 to 4 and then stops because 5 + 5 > 6.
                        while (i + 5 <= data.Length)
                        {
                            Entry = new KeyEntry();
                            Entry.UID = new Uid(SystemLib.ArrayToThreeBytes(data, ref i));
                            Entry.MasterIndex = SystemLib.ArrayToByte(data, ref i);
                            Entry.Flags = SystemLib.ArrayToByte(data, ref i);
                            if (Entry.UID.ElostarValue > 0)
                            {
                                _AuthList.Add(Entry);
                            }
                        }
                        break;
                    case (ushort)Tags.TAGG_AUTH_ELOSTAR_NBPARTSTRUCTURE:
                        // The value is the ushort at the start of the payload, widened to int.
                        e.GetVal(ref _CurrentUserNbPartStructureUSHORT);
                        _CurrentUserNbPartStructure = _CurrentUserNbPartStructureUSHORT;
                        break;
                }
            }
        }
    }
}

/*
 * Holds the entries of one database slot and serializes them. GetBinaryData sorts the entries and
 * writes each one as a 10-byte header plus its own data, chaining neighbours by key. HashValues
 * packs their hashes in that same sorted order. Sorting goes through ArrayList.Sort, so the
 * parameterless Sort needs entries that implement IComparable.
 */
using System;
using System.Collections;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// Collection of database entries.
    /// </summary>
    internal class PdDbEntryCollection : CollectionBase
    {
        #region Flags

        #endregion

        #region Properties

        /// <summary>
        /// Retrieves all elements, sorted by Hash value.
        /// </summary>
        public byte[] GetBinaryData(ushort startIndex)
        {
            if (InnerList.Count == 0)
            {
                // PdDb.Save calls this only for non-empty slots.
                return null;
            }

            PdDbEntry entry = this[0];
            // The block size comes from the first entry, so every entry must report the same
            // EntrySize and return exactly that many BinaryData bytes for the blocks to line up.
            int blockSize = PdDbEntryHeader.EntryHeaderSize + entry.EntrySize;

            byte[] bin = new byte[InnerList.Count * blockSize];
            // Sorts in place, so serializing reorders the collection as a side effect.
            Sort();

            int idx = 0;

            int i = 0;
            PdDbEntryHeader header = new PdDbEntryHeader();

            for (i = 0; i < InnerList.Count; i++)
            {
                header = new PdDbEntryHeader();
                header.Flags = 1;
                // Keys continue from startIndex. With startIndex 3 and three entries, the PKeys
                // are 3, 4, 5, Prev runs 0xFFFF, 3, 4, and Next runs 4, 5, 0xFFFF.
                header.PKey = (ushort)(startIndex + i);
                header.RootKey = this[i].RootKey;
                if (i == 0)
                {
                    // 0xFFFF marks a missing neighbour at either end of the chain.
                    header.Prev = 0xFFFF;
                }
                else
                {
                    header.Prev = (ushort)(startIndex + i - 1);
                }
                if (i == InnerList.Count - 1)
                {
                    header.Next = 0xFFFF;
                }
                else
                {
                    header.Next = (ushort)(startIndex + i + 1);
                }
                // Copies into bin at idx and advances idx, so each entry's header and data lie
                // back to back.
                SystemLib.ArrayToArray(bin, ref idx, header.BinaryData);

                SystemLib.ArrayToArray(bin, ref idx, this[i].BinaryData);
            }

            return bin;
        }

        /// <summary>
        /// Retrieves all hashes in a packed format, ready to append to file.
        /// </summary>
        public byte[] HashValues
        {
            get
            {
                byte[] bin = new byte[InnerList.Count * 2];
                // Sorted first so the hashes line up with the order GetBinaryData writes. Each
                // hash takes two bytes.
                Sort();

                int idx = 0;

                for (int i = 0; i < InnerList.Count; i++)
                {
                    SystemLib.UShortToArray(bin, ref idx, this[i].HashValue);
                }

                return bin;
            }
        }

        #endregion

        #region Methods

        public void Add(PdDbEntry entry)
        {
            InnerList.Add(entry);
        }

        public void Remove(PdDbEntry entry)
        {
            InnerList.Remove(entry);
        }

        public PdDbEntry this[int index]
        {
            get
            {
                return ((PdDbEntry)InnerList[index]);
            }
            set
            {
                InnerList[index] = value;
            }
        }

        public void CopyTo(PdDbEntry[] holidays, int startIndex)
        {
            InnerList.CopyTo((System.Array)holidays, startIndex);
        }

        public bool Contains(PdDbEntry entry)
        {
            return InnerList.Contains(entry);
        }

        public void Sort()
        {
            // Relies on each entry's IComparable. An entry type without it makes ArrayList.Sort
            // throw InvalidOperationException.
            InnerList.Sort();
        }

        // I1304 
        public void Sort(IComparer comparer)
        {
            InnerList.Sort(comparer);
        }

        public void Sort(int index, int count, IComparer comparer)
        {
            InnerList.Sort(index, count, comparer);
        }
        #endregion

        #region Constructors and destructors
        #endregion
        public PdDbEntryCollection()
        {
        }

        public PdDbEntryCollection(int capacity)
        {
            InnerList.Capacity = capacity;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Timing;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// Collection of blacklist entries for OSS/HCS
    /// </summary>
    [Serializable]
    public class BlacklistCollection : IEnumerable
    {
        private List<BlacklistEntry> _BlacklistList;

        #region Properties

        /// <summary>
        /// Get blacklist Entries
        /// </summary>
        private List<BlacklistEntry> BlacklistEntries
        {
            get { return _BlacklistList; }
        }

        /// <summary>
        /// Get/Set MaxBlacklist Entries
        /// </summary>
        public int MaxBlacklistEntries
        {
            get { return _MaxBlacklistEntries; }
            set { _MaxBlacklistEntries = value;}
        }
        private Int32 _MaxBlacklistEntries;


        /// <summary>
        /// GET: Blacklist entry count
        /// </summary>
        public Int32 Count
        {
            get { return this.BlacklistEntries.Count; }
        }

        /// <summary>
        /// GET: BlacklistEntry index access
        /// </summary>
        public BlacklistEntry this[int index]
        {
            get { return this.BlacklistEntries[index]; }
        }


        #endregion

        /// <summary>
        /// ctor
        /// </summary>
        public BlacklistCollection()
        {
            this._BlacklistList = new List<BlacklistEntry>();
            this.MaxBlacklistEntries = 0;
        }

        #region IEnumerable Member

        /// <summary>
        /// GET: Enumerator
        /// </summary>
        /// <returns>Enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            return this.BlacklistEntries.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Adds a blacklistentry to existing collection
        /// </summary>
        /// <param name="item">The new blacklistentry</param>
        public void Add(BlacklistEntry item)
        {
            this.BlacklistEntries.Add(item);
        }

        /// <summary>
        /// Sorts collection using the BlacklistComparer
        /// </summary>
        internal void Sort()
        {
            this.BlacklistEntries.Sort(new BlacklistComparer(System.ComponentModel.ListSortDirection.Ascending));
        }

        #region Shared methods

        /// <summary>
        /// Serializes this collection to MaxBlacklistNumber * 16 bytes
        /// </summary>
         public Byte[] Serialize(int MaxBlacklistNumber)
        {
            // Zero capacity gives an empty array even when there are entries.
            if (MaxBlacklistNumber == 0)
            {
                return new byte[0];
            }


            // Unused slots stay zero, and entries past MaxBlacklistNumber are left out.
            Byte[] returnValue = new Byte[MaxBlacklistNumber * 16];
            int i = 0;
            foreach (BlacklistEntry item in this)
            {
                Array.Copy(item.Serialize(), 0, returnValue, i, 16);
                i += 16;
                if (i >= returnValue.Length)
                {
                    break;
                }
            }
            return returnValue;
        }

        public override string ToString()
        {
            return String.Format("Count = {0}", this.BlacklistEntries.Count);
        }

        /// <summary>
        /// Tries to deserialize a structure to a new Blacklistcollection
        /// </summary>
        /// <param name="byteArray">data to deserialize</param>
        /// <param name="result">The tried deserialized blacklistcollection. cand be null if 
        /// success is not <see cref="DeserializeInfo">DeserializeInfo.Ok</see></param>
        /// <returns>status of the try</returns>
        public static DeserializeInfo TryDeserialize(Byte[] byteArray, out BlacklistCollection result)
        {
            // Null or empty input gives an empty collection and not an error.
            if (byteArray == null || byteArray.Length == 0)
            {
                result = new BlacklistCollection();
                return DeserializeInfo.OK;
            }

            if (byteArray.Length % 16 != 0)
            {
                result = null;
                return DeserializeInfo.InvalidDataStructure;
            }

            result = new BlacklistCollection();

            Byte[] time = new Byte[6];
            Byte[] cardId;
            // Kept across iterations, so a non-expiring entry carries the date of the last
            // expiring entry before it (or 2000-01-01).
            CardLinkDateTime dateTime = new CardLinkDateTime(2000, 1, 1, 0, 0, 0);

            for (int i = 0; i < byteArray.Length / 16; i++)
            {
                // A new array for each entry, because BlacklistEntry keeps the reference.
                cardId = new byte[10];
                Array.Copy(byteArray, 10 + i * 16, time, 0, 6);

                // Get out possible infinite flag:
                Boolean nonExpiring = true;

                for (int k = 0; k < 6; k++)
                {
                    if (time[k] != 0)
                    {
                        nonExpiring = false;
                        break;
                    }
                }

                if (!nonExpiring)
                {
                    if (!OSS.GetDateTime(time, out dateTime))
                    {
                        return DeserializeInfo.DateTimeOutOfRange;
                    }
                }

                // Get out "no card" flag:
                Array.Copy(byteArray, i * 16, cardId, 0, 10);
                Boolean blacklistEntryEmpty = false;

                // The entry is empty only if all ten card ID bytes are zero.
                for (int j = 0; j < 10; j++)
                {
                    if (cardId[j] != 0)
                    {
                        break;
                    }

                    if (j == 9)
                    {
                        blacklistEntryEmpty = true;
                    }
                }

                // Add not empty blacklist entry with valid time into collection:
                if (!blacklistEntryEmpty || !nonExpiring)
                {
                    result.Add(new BlacklistEntry(cardId, dateTime, nonExpiring));
                }
            }

            return DeserializeInfo.OK;
        }

        #endregion
    }
}

using System;
using System.Collections;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes a collection of blacklisted Uids. 
    /// Can be instanced and used by Read/Write methods.
    /// This collection may not be sorted.
    /// </summary>
    /// <remarks>
    /// It is inherited from CollectionBase.
    /// </remarks>
    public class BlacklistCollection : CollectionBase
    {
        // ---------------------------------------------------------------------
        // C O N S T R U C T O R S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// The default constructor.
        /// </summary>
        public BlacklistCollection()
        {
        }

        /// <summary>
        /// A constructor that also sizes the collection.
        /// </summary>
        /// <param name="capacity">The number of blacklisted Uids that will populate the collection.
        /// </param>
        public BlacklistCollection(int capacity)
        {
            // Capacity only reserves room in the inner list; Count stays zero until entries are
            // added.
            InnerList.Capacity = capacity;
        }

        // ---------------------------------------------------------------------
        // P R I V A T E   M E T H O D S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Remove the expired Uids from the Blacklist
        /// </summary>
        internal void Refresh()
        {
            // Expired entries are collected first and removed in a second pass, because removing
            // from InnerList while it is being enumerated throws InvalidOperationException.
            ArrayList removeItems = new ArrayList();

            // Removes the expired items
            foreach (BlacklistEntry sEntry in InnerList)
            {
                // List of cards that expire until a date
                if (sEntry.ExpirationDate.HasValue)
                {
                    // Entries without an expiry date (null) are never removed here. ExpirationDate
                    // holds the date only (time 00:00), so an entry expiring today stays
                    // blacklisted until the end of today.
                    if (sEntry.ExpirationDate.Value.Date.CompareTo(DateTime.Today) < 0)
                    {
                        removeItems.Add(sEntry);
                    }
                }
            }

            // Removes the Expired cards;
            foreach (BlacklistEntry sEntry in removeItems)
            {
                // ArrayList.Remove matches by Equals, which finds the same entry object that was
                // collected above.
                InnerList.Remove(sEntry);
            }
        }

        // ---------------------------------------------------------------------
        // P U B L I C   M E T H O D S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Add a blacklist entry to the collection.
        /// </summary>
        /// <param name="entry">The blacklist entry.</param>
        public void Add(BlacklistEntry entry)
        {
            // Remove the entries (with the dates) that match the UID
            if (Contains(entry))
            {
                // Add replaces rather than duplicates: an entry with the same Uid is dropped
                // first, so at most one entry per Uid is kept and the newest expiry date wins.
                Remove(entry);
            }

            InnerList.Add(entry);
        }

        /// <summary>
        /// Remove the new blacklist entry
        /// </summary>
        /// <param name="entry">The blacklist entry</param>
        public void Remove(BlacklistEntry entry)
        {
            // Matching is by Uid through CompareTo, not by object identity, so a new entry with an
            // existing Uid removes the stored one.
            BlacklistEntry t = null;
            // See if we already got an entry of this name
            foreach (BlacklistEntry sEntry in InnerList)
            {
                if (sEntry.Uid.CompareTo(entry.Uid) == 0)
                {
                    t = sEntry;
                    // Only the first match is removed; Add keeps Uids unique, so one match is all
                    // there can be when entries arrive through Add.
                    break;
                }
            }

            // When no entry has the Uid, nothing happens and no exception is thrown.
            if (t != null)
            {
                InnerList.Remove(t);
            }
        }

        /// <summary>
        /// Access to the items in the BlacklistCollection via an index.
        /// </summary>
        /// <param name="index">The index of the blacklist item.</param>
        /// <returns>The blacklist entry.</returns>
        public BlacklistEntry this[int index]
        {
            get
            {
                return (BlacklistEntry)InnerList[index];
            }
            set
            {
                // The setter writes straight to the inner list and skips the Uid check of Add, so
                // it can leave two entries with the same Uid.
                InnerList[index] = value;
            }
        }

        /// <summary>
        /// Copies the entire collection to an 1-dimensional 
        ///<see cref="Array"></see> instance, starting at the specified 
        /// index of the target array.
        /// </summary>
        /// <param name="windows">The array to copy to.</param>
        /// <param name="startIndex">The start index where the collect is to be copied.</param>
        public void CopyTo(BlacklistEntry[] windows, int startIndex)
        {
            InnerList.CopyTo(windows, startIndex);
        }

        /// <summary>
        /// Searches the collection to determine if a BlacklistEntry already exisits.
        /// </summary>
        /// <param name="entry">The blacklist entry to search for.</param>
        /// <returns>True if contained.</returns>
        public bool Contains(BlacklistEntry entry)
        {
            foreach (BlacklistEntry t in InnerList)
            {
                // Same Uid rule as Remove: true for an entry with an equal Uid even when it is a
                // different object.
                if (t.Uid.CompareTo(entry.Uid) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        // --------- Sort & Search methods ---------------------

        /// <summary>
        /// Sort the collection (do not use in this context).
        /// </summary>
        public void Sort()
        {
            // Uses BlacklistEntry.CompareTo, which orders by Uid.PrimeValue only.
            InnerList.Sort();
        }

        /// <summary>
        /// Sort the collection using a specific comparer (do not use in this context).
        /// </summary>
        /// <param name="comparer">The comparer to use.</param>
        public void Sort(IComparer comparer)
        {
            InnerList.Sort(comparer);
        }
        /// <summary>
        /// Sort the collection using a specific comparer (do not use in this context).
        /// </summary>
        /// <param name="index">The start index.</param>
        /// <param name="count">The stop index.</param>
        /// <param name="comparer">The comparer used.</param>
        public void Sort(int index, int count, IComparer comparer)
        {
            InnerList.Sort(index, count, comparer);
        }

    } // --- End of class BlacklistCollection ---
} // --- End of namespace ---

using System;
using System.Collections;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes a collection of time profiles without handling the 
    /// name convention, sort and search methods
    /// </summary>
    public class TimeProfileCollection : CollectionBase
    {
        // ---------------------------------------------------------------------
        // P R O P E R T I E S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// The time profiles represented as an array containing 
        /// a TimeProfile instance for every contained time profile.
        /// </summary>
        public TimeProfile[] TimeProfiles
        {
            get
            {
                // Builds an array where slot i holds the profile whose Index is i and unused slots
                // are null. For example, profiles with Index 1 and 3 give length 4: [null, p1,
                // null, p3].
                if (InnerList.Count > 0)
                {
                    int highestindex = 0;
                    foreach (TimeProfile tp in this.InnerList)
                    {
                        if (tp.Index > highestindex)
                            highestindex = tp.Index;
                    }
                    // When no profile has an Index above 0, the result is null, including when a
                    // profile with Index 0 is present; an empty collection also gives null.
                    if (highestindex > 0)
                    {
                        TimeProfile[] daAusgabe = new TimeProfile[highestindex + 1];
                        foreach (TimeProfile tp in this.InnerList)
                        {
                            // Add keeps at most one profile per Index, so no slot is overwritten
                            // by a duplicate. Profiles stored through the indexer setter can break
                            // this, and the last one written then wins.
                            daAusgabe[tp.Index] = tp;
                        }
                        return daAusgabe;
                    }
                }
                return null;
            }
        }

        // ---------------------------------------------------------------------
        // C O N S T R U C T O R S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Constructor, creates a new TimeProfileCollection instance.
        /// </summary>
        public TimeProfileCollection()
        {
        }

        /// <summary>
        /// Constructor, creates a new TimeProfileCollection 
        /// instance with initial capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the time profile collection.</param>
        public TimeProfileCollection(int capacity)
        {
            // Capacity only reserves room; Count stays zero.
            InnerList.Capacity = capacity;
        }
        // ---------------------------------------------------------------------
        // P U B L I C   M E T H O D S 
        // ---------------------------------------------------------------------
        /// <summary>
        /// Adds a time profile to the collection (even if it already exists).
        /// Note that no sorting is applied.
        /// </summary>
        /// <param name="timeProfile">The time profile to add.</param>
        public void Add(TimeProfile timeProfile)
        {
            //remove if it already exists
            Remove((int)timeProfile.Index);

            //add it
            InnerList.Add(timeProfile);
        }

        /// <summary>
        /// Removes a time profile from the colelction.
        /// </summary>
        /// <param name="timeProfile">The time profile to remove.</param>
        public void Remove(TimeProfile timeProfile)
        {
            //remove it
            InnerList.Remove(timeProfile);
        }

        /// <summary>
        /// Removes a time profile from the collection based on index.
        /// </summary>
        /// <param name="index">The index of the time profile.</param>
        public void Remove(int index)
        {
            //find time profile
            TimeProfile toRemove = null;
            // Add calls this with the new profile's Index, so a later profile replaces an earlier
            // one with the same Index and moves to the end of the list.
            foreach (TimeProfile testTimeProfile in this.InnerList)
            {
                if (testTimeProfile.Index == index)
                {
                    toRemove = testTimeProfile;
                    // Only the first match is removed; Add never leaves more than one.
                    break;
                }
            }

            //if found remove it
            if (toRemove != null)
            {
                InnerList.Remove(toRemove);
            }
        }

        /// <summary>
        /// Access is by list position, not by TimeProfile.Index; the setter skips the Index
        /// replacement done by Add.
        /// </summary>
        public TimeProfile this[int index]
        {
            get
            {
                return (TimeProfile)InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }
        /// <summary>
        /// Copies the entire TimeProfileCollection
        /// collection to an System.Array instance, starting at the 
        /// specified index of the target array.
        /// </summary>
        /// <param name="timeProfile">The target array.</param>
        /// <param name="startIndex">The start index.</param>
        public void CopyTo(TimeProfile[] timeProfile, int startIndex)
        {
            InnerList.CopyTo(timeProfile, startIndex);
        }

        /// <summary>
        /// Searches the collection to determine if a TimeProfile
        /// already exisits.
        /// </summary>
        /// <param name="timeProfile">The time profile to search for.</param>
        /// <returns>True if contained.</returns>
        public bool Contains(TimeProfile timeProfile)
        {
            // Matches by Equals; Contains(int) is the index-based lookup.
            return InnerList.Contains(timeProfile);
        }

        /// <summary>
        /// Searches the collection to determine if a TimeProfile
        /// already exisits with the specified index.
        /// </summary>
        /// <param name="index">The index to search for.</param>
        /// <returns>True if contained</returns>
        public bool Contains(int index)
        {
            foreach (TimeProfile timeProfile in this.InnerList)
            {
                // This lookup compares IndexInternal, whereas Remove(int) and TimeProfiles use
                // Index.
                if (timeProfile.IndexInternal == index)
                {
                    return true;
                }
            }
            return false;
        }

        #region Handles the Search and Sort methods -----------------

        /// <summary>
        /// Sort the collection (do not use in this context).
        /// </summary>
        public void Sort()
        {
            // Sort() relies on the items' own IComparable implementation.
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

        #endregion

    } // --- End of class TimeProfileCollection ---
} // --- End of namespace ---

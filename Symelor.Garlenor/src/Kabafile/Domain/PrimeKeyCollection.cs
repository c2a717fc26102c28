using System;
using System.Collections;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes a collection of prime key entries without handling the
    /// name convention, sort and search methods.
    /// </summary>
    /// <remarks>
    /// It is inherited from CollectionBase. Notice that this
    /// collection has a sorted view that has to be used
    /// when a coded prime key content is to be sorted. 
    /// Alternatively a manual decoding of the 
    /// prime keys and a standard sort can be performed.
    /// </remarks>
    public class PrimeKeyCollection : CollectionBase
    {
        /// <summary>
        /// Null by default. SortedCollection decodes the UIDs only when this is set.
        /// </summary>
        private Uid _ActuatorUid;
        /// <summary>
        /// The uid of actuator itself to be used for SKS decoding in the sort stage. Must be 
        /// set when sorting of SKS coded prime key entries is planned to be done.
        /// </summary>
        public Uid ActuatorUid
        {
            get { return _ActuatorUid; }
            set { _ActuatorUid = value; }
        }

        // ---------------------------------------------------------------------
        // C O N S T R U C T O R S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Constructor, creates a new PrimeKeyCollection instance.
        /// </summary>
        public PrimeKeyCollection()
        {
            // Explicit null; the capacity constructor leaves the field at its default of null as
            // well.
            _ActuatorUid = null;
        }

        /// <summary>
        /// Constructor, creates a new PrimeKeyCollection 
        /// instance with initial capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the prime key collection.</param>
        public PrimeKeyCollection(int capacity)
        {
            // Capacity only reserves room; Count stays zero.
            InnerList.Capacity = capacity;
        }

        // ---------------------------------------------------------------------
        // P U B L I C   M E T H O D S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Adds a prime key entry to the collection.
        /// </summary>
        /// <param name="keyEntry">The prime key entry.</param>
        public void Add(KeyEntry keyEntry)
        {
            //add it
            InnerList.Add(keyEntry);
        }

        /// <summary>
        /// Removes a prime key from the colelction.
        /// </summary>
        /// <param name="keyEntry">The prime key entry to remove.</param>
        public void Remove(KeyEntry keyEntry)
        {
            //remove it
            InnerList.Remove(keyEntry);
        }

        /// <summary>
        /// Access is by list position. The setter stores the entry as given with no further check.
        /// </summary>
        public KeyEntry this[int index]
        {
            get
            {
                return (KeyEntry)InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }
        /// <summary>
        /// Copies the entire <see cref="PrimeKeyCollection"></see> 
        /// collection to an System.Array instance, starting at the 
        /// specified index of the target array.
        /// </summary>
        /// <param name="keyEntrys">The target array.</param>
        /// <param name="startIndex">The start index.</param>
        public void CopyTo(KeyEntry[] keyEntrys, int startIndex)
        {
            InnerList.CopyTo(keyEntrys, startIndex);
        }

        /// <summary>
        /// Searches the collection to determine if a <see cref="KeyEntry"></see>
        /// already exisits.
        /// </summary>
        /// <param name="keyEntry">The prime key entry to search for.</param>
        /// <returns>True if contained.</returns>
        public bool Contains(KeyEntry keyEntry)
        {
            // Matches by Equals of the entries.
            return InnerList.Contains(keyEntry);
        }


        #region Handles the Search and Sort methods -----------------

        /// <summary>
        /// Sort the collection (do not use in this context).
        /// </summary>
        public void Sort()
        {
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

        #region Handles the coding ----------------------------------

        /// <summary>
        /// When the actual used version  of SKS is different from original used 
        /// time profiles (prime key) for the given actuator, the prime key must 
        /// be decoded for sorting.
        /// </summary>
        /// <returns>The decoded prime keys in sorted order</returns>
        internal PrimeKeyCollection SortedCollection
        {
            get
            {
                // With an actuator UID, each entry is copied with its decoded UID into the new
                // collection. This collection's entries keep their coded UIDs, so every read
                // decodes the same values.
                if (_ActuatorUid != null)
                {
                    PrimeKeyCollection decodedCollection = new PrimeKeyCollection();
                    foreach (KeyEntry entry in this.InnerList)
                    {
                        decodedCollection.Add(new KeyEntry { UID = ActuatorCrypt.DecodeUID(entry.UID, _ActuatorUid), MasterIndex = entry.MasterIndex, Flags = entry.Flags });
                    }
                    // Sorting runs after decoding, so the order follows the decoded UIDs; the new
                    // collection itself has a null ActuatorUid.
                    decodedCollection.Sort();  // Use InnerList sort !
                    return decodedCollection;
                }
                else
                {
                    //Sort inline
                    this.Sort();
                }
                return this;
            }
        }

        #endregion


    } // --- End of class PrimeKeyCollection ---
} // --- End of namespace ---

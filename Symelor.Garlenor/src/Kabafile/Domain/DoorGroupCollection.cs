using System;
using System.Collections;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes a collection of DoorGroups without handling the
    /// name convention, sort and search methods.
    /// </summary>
    /// <remarks>
    /// It is inherited from CollectionBase.
    /// </remarks>
    public class DoorGroupCollection : CollectionBase
    {
        // ---------------------------------------------------------------------
        // C O N S T R U C T O R S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Constructor, creates a new DoorGroupCollection instance.
        /// </summary>
        public DoorGroupCollection()
        {
        }

        /// <summary>
        /// Constructor, creates a new DoorGroupCollection 
        /// instance with initial capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the collection.</param>
        public DoorGroupCollection(int capacity)
        {
            // Capacity only reserves room; Count stays zero.
            InnerList.Capacity = capacity;
        }

        // ---------------------------------------------------------------------
        // P U B L I C   M E T H O D S 
        // ---------------------------------------------------------------------

        /// <summary>
        /// Adds a door group to the collection (even if it already exists).
        /// Note that no sorting is applied.
        /// </summary>
        /// <param name="doorGroup">The door group to add.</param>
        /// <remarks>
        /// The group is unique within the collection.
        /// </remarks>
        public void Add(DoorGroup doorGroup)
        {
            //remove if it already exists
            Remove(doorGroup.Index);

            //add it
            InnerList.Add(doorGroup);
        }

        /// <summary>
        /// Removes a door group from the colelction.
        /// </summary>
        /// <param name="doorGroup">The door group to remove.</param>
        public void Remove(DoorGroup doorGroup)
        {
            // Removes by Equals, not by Index; a different object with the same Index is left in
            // place.
            InnerList.Remove(doorGroup);
        }

        /// <summary>
        /// Removes a door group from the collection based on index.
        /// </summary>
        /// <param name="index">The index of the door group.</param>
        public void Remove(ushort index)
        {
            //find group
            DoorGroup toRemove = null;
            // Add calls Remove(ushort) with the new group's Index, which keeps Index unique: the
            // old group is dropped and the replacement is appended at the end of the list.
            foreach (DoorGroup testGroup in this.InnerList)
            {
                if (testGroup.Index == index)
                {
                    toRemove = testGroup;
                    // Only the first match is removed; when groups arrive through Add there is
                    // never more than one.
                    break;
                }
            }

            //if found remove it
            if (toRemove != null)
            {
                Remove(toRemove);
            }
        }

        /// <summary>
        /// Access is by list position, not by DoorGroup.Index. The setter skips the uniqueness
        /// check of Add, so it can put a second group with the same Index into the list.
        /// </summary>
        public DoorGroup this[int index]
        {
            get
            {
                return (DoorGroup)InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }
        /// <summary>
        /// Copies the entire <see cref="DoorGroupCollection"></see> 
        /// collection to an System.Array instance, starting at the 
        /// specified index of the target array.
        /// </summary>
        /// <param name="doorGroups">The target array.</param>
        /// <param name="startIndex">The start index.</param>
        public void CopyTo(DoorGroup[] doorGroups, int startIndex)
        {
            InnerList.CopyTo(doorGroups, startIndex);
        }

        /// <summary>
        /// Searches the collection to determine if a <see cref="DoorGroup"></see>
        /// already exisits.
        /// </summary>
        /// <param name="doorGroup">The door group to search for.</param>
        /// <returns>True if contained.</returns>
        public bool Contains(DoorGroup doorGroup)
        {
            // Matches by Equals; Contains(int) below is the Index-based lookup.
            return InnerList.Contains(doorGroup);
        }

        /// <summary>
        /// Searches the collection to determine if a <see cref="DoorGroup"></see>
        /// already exisits with the specified index.
        /// </summary>
        /// <param name="index">The index to search for.</param>
        /// <returns>True if contained</returns>
        public bool Contains(int index)
        {
            // index is an int compared with the group's Index, so negative values or values above
            // the Index range never match.
            foreach (DoorGroup doorGroup in this.InnerList)
            {
                if (doorGroup.Index == index)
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
            // Sort() relies on the items' own IComparable implementation; an item without one
            // makes ArrayList.Sort throw InvalidOperationException.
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

    } // --- End of class DoorGroupCollection ---
} // --- End of namespace ---

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// Collection of Single Rights
    /// </summary>
    [Serializable]
    public class SingleRightCollection : IEnumerable
    {
        private List<SingleRight> _SingleRights;
        private List<SingleRight> SingleRights => _SingleRights;

        /// <summary>
        /// Number of items in the collection
        /// </summary>
        public int Count => SingleRights.Count;

        /// <summary>
        /// Item access by index
        /// </summary>
        public SingleRight this[int index] => SingleRights[index];

        /// <summary>
        /// Single Right constructor
        /// </summary>
        public SingleRightCollection()
        {
            _SingleRights = new List<SingleRight>();
        }

        /// <summary>
        /// IEnumerable Implementation to fetch the items in foreach() loops
        /// </summary>
        /// <returns>Single right item enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)_SingleRights.GetEnumerator();
        }

        /// <summary>
        /// Add a right item to the collection
        /// </summary>
        /// <param name="item">Single right to add</param>
        public void Add(SingleRight item)
        {
            _SingleRights.Add(item);
        }

        /// <summary>
        /// Sort the list by the criteria defined by CardLink specification, section 4.1.7.3.
        /// </summary>
        internal void Sort()
        {
            // Ordering is by group or door number, then time profile number.
            SingleRights.Sort(new SingleRightComparer(System.ComponentModel.ListSortDirection.Ascending));
        }

        /// <summary>
        /// Serialize data
        /// </summary>
        /// <returns>Serialized portion for system rights</returns>
        public byte[] Serialize()
        {
            // Three bytes per right, so two rights give six bytes; an empty collection gives an
            // empty array.
            byte[] returnValue = new byte[this.Count * 3];
            int index = 0;

            foreach (SingleRight sr in this)
            {
                // Only the first three bytes of each serialized right are copied.
                Byte[] serized = sr.Serialize();
                returnValue[index++] = serized[0];
                returnValue[index++] = serized[1];
                returnValue[index++] = serized[2];
            }

            return returnValue;
        }

        /// <summary>
        /// Update the WebUI instance of this class when this members are changed.
        /// </summary>
        public override string ToString()
        {
            return $"Count = {SingleRights.Count}";
        }
    }
}

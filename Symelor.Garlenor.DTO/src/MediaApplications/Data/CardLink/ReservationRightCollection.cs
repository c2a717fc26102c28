using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// Collection of Reservation Rights
    /// </summary>
    [Serializable]
    public class ReservationRightCollection : IEnumerable
    {
        private List<ReservationRight> _ReservationRights;
        private List<ReservationRight> ReservationRights => _ReservationRights;

        /// <summary>
        /// Number of items in the collection
        /// </summary>
        public int Count => ReservationRights.Count;

        /// <summary>
        /// Item access by index
        /// </summary>
        public ReservationRight this[int index] => ReservationRights[index];

        /// <summary>
        /// Reservation Right constructor
        /// </summary>
        public ReservationRightCollection()
        {
            _ReservationRights = new List<ReservationRight>();
        }

        /// <summary>
        /// IEnumerable Implementation to fetch the items in foreach() loops
        /// </summary>
        /// <returns>Reservation right item enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            // The enumerator is the one from the inner list, so adding items while enumerating
            // throws.
            return (IEnumerator)ReservationRights.GetEnumerator();
        }

        /// <summary>
        /// Add a reservation right item to the collection
        /// </summary>
        /// <param name="item">Reservation right to add</param>
        public void Add(ReservationRight item)
        {
            // Items are not checked for null or duplicates; a null item makes Serialize throw.
            ReservationRights.Add(item);
        }

        /// <summary>
        /// Sort the list by the criteria defined by CardLink specification, section 4.1.7.3.
        /// </summary>
        internal void Sort()
        {
            // Ordering is by group or door number, then start, end and time profile number.
            ReservationRights.Sort(new ReservationRightComparer(System.ComponentModel.ListSortDirection.Ascending));
        }

        /// <summary>
        /// Serialize data
        /// </summary>
        /// <returns>Serialized portion for reservation rights</returns>
        public byte[] Serialize()
        {
            // Each right serializes to a fixed 10 bytes, so three rights give 30 bytes; an empty
            // collection gives an empty array.
            byte[] returnValue = new byte[this.Count * 10];
            int index = 0;

            // Output follows the current list order, so Sort must run first if sorted output is
            // wanted.
            foreach (ReservationRight rr in this)
            {
                Array.Copy(rr.Serialize(), 0, returnValue, index, 10);
                index += 10;
            }

            return returnValue;
        }

        /// <summary>
        /// Update the WebUI instance of this class when this members are changed.
        /// </summary>
        public override string ToString()
        {
            return $"Count = {ReservationRights.Count}";
        }
    }
}

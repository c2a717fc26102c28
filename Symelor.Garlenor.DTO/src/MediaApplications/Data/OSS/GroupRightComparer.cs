using Symelor.Garlenor.DTO.MediaApplications.Data.OSS;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// Compares two EventSelections for sorting purposes.
    /// </summary>
    /// <remarks>
    ///  The sort order is defined by Event's Door IDs. (Decending and Ascending)
    /// </remarks>
    [Serializable]
    public class GroupRightComparer : IComparer<EventSelection>
    {
        /// <summary>
        /// Set only in the constructor, so one comparer always sorts in one direction.
        /// </summary>
        private ListSortDirection _SortDirection;
        private ListSortDirection SortDirection
        {
            get { return _SortDirection; }
        }


        /// <summary>
        /// Instanziate the <see cref="GroupRightComparer"/>.
        /// Sets the specified sort direction and will be used for every sort to perform.
        /// </summary>
        /// <param name="sortDirection">The sort direction <see cref="ListSortDirection.Ascending"/> or <see cref="ListSortDirection.Descending"/>.</param>
        public GroupRightComparer(ListSortDirection sortDirection)
        {
            _SortDirection = sortDirection;
        }


        /// <summary>
        /// Compares two <see cref="EventSelection"/>s for sorting.
        /// </summary>
        /// <param name="event1">The first <see cref="EventSelection"/>.</param>
        /// <param name="event2">The second <see cref="EventSelection"/>.</param>
        /// <returns>
        /// -1 - If event1 is &lt; event2 and using <see cref="ListSortDirection.Ascending"/><br/>
        /// Zero - If event1 is = event2<br/>
        /// 1 - If event1 is &gt; event2 and ignoring sort direction<br/>
        /// </returns>
        public int Compare(EventSelection event1, EventSelection event2)
        {
            // In ascending order, a null event sorts before any non-null event, and two nulls are
            // equal.
            int result = 0;

            // Obvious result if one is null.
            if (event1 == null && event2 == null)
                result = 0;
            else if (event1 == null)
                result = -1;
            else if (event2 == null)
                result = 1;
            else
                result = event1.DoorID.CompareTo(event2.DoorID);

            // Descending flips only a non-zero result and returns exactly -1 or 1. For example,
            // DoorID 3 against 5 gives a negative result ascending and 1 descending, and nulls
            // then sort last.
            if (SortDirection == ListSortDirection.Descending && result != 0)
                if (result >= 0)
                    return -1;
                else
                    return 1;
            else
                return result;
        }
    }
}

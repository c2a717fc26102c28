using Symelor.Garlenor.DTO.MediaApplications.Data.OSS;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// Compares two ReservationRights for sorting purposes.
    /// </summary>
    [Serializable]
    public class ReservationRightComparer : IComparer<DTSchedule>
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
        /// Instanziate the <see cref="ReservationRightComparer"/>.
        /// Sets the specified sort direction and will be used for every sort to perform.
        /// </summary>
        /// <param name="sortDirection">The sort direction <see cref="ListSortDirection.Ascending"/> or <see cref="ListSortDirection.Descending"/>.</param>
        public ReservationRightComparer(ListSortDirection sortDirection)
        {
            _SortDirection = sortDirection;
        }


        /// <summary>
        /// Compares two <see cref="DTSchedule"/>s for sorting.
        /// </summary>
        /// <param name="reservationRight1">The first <see cref="DTSchedule"/>.</param>
        /// <param name="reservationRight2">The second <see cref="DTSchedule"/>.</param>
        /// <returns>
        /// -1 - If reservationRight1 is &lt; reservationRight2 and using <see cref="ListSortDirection.Ascending"/><br/>
        /// Zero - If reservationRight1 is = reservationRight2<br/>
        /// 1 - If reservationRight1 is &gt; reservationRight2 and ignoring sort direction<br/>
        /// </returns>
        public int Compare(DTSchedule reservationRight1, DTSchedule reservationRight2)
        {
            // In ascending order, a null schedule sorts before a non-null one, and two nulls are
            // equal.
            int result = 0;

            // Obvious result if one is null.
            if (reservationRight1 == null && reservationRight2 == null)
                result = 0;
            else if (reservationRight1 == null)
                result = -1;
            else if (reservationRight2 == null)
                result = 1;
            
            // Descending flips only a non-zero result to exactly -1 or 1, so nulls then sort last.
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

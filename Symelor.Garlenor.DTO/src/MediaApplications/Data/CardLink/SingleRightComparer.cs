using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// Sort comparer for single right collection
    /// </summary>
    [Serializable]
    public class SingleRightComparer : IComparer<SingleRight>
    {
        private ListSortDirection _SortDirection;
        private ListSortDirection SortDirection => _SortDirection;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sortDirection">Sort direction</param>
        public SingleRightComparer(ListSortDirection sortDirection)
        {
            _SortDirection = sortDirection;
        }

        /// <summary>
        /// Compare method
        /// </summary>
        /// <param name="singleRight1">First right object</param>
        /// <param name="singleRight2">Second right object</param>
        /// <returns>Compare result</returns>
        public int Compare(SingleRight singleRight1, SingleRight singleRight2)
        {
            int result = 0;

            if (singleRight1 == null && singleRight2 == null)
            {
                result = 0;
            }
            else if (singleRight1 == null)
            {
                result = -1;
            }
            else if (singleRight2 == null)
            {
                result = 1;
            }
            else
            {
                // The flags are not compared, so rights differing only in flags sort as equal.
                result = singleRight1.GroupOrDoorNumber.CompareTo(singleRight2.GroupOrDoorNumber);

                if(result == 0)
                {
                    result = singleRight1.TimeProfileNumber.CompareTo(singleRight2.TimeProfileNumber);
                }
            }

            // Do the reverse comparison if the sort direction is descending
            if (SortDirection == ListSortDirection.Descending
                && result != 0)
            {
                // Only the sign is flipped in descending order; nulls then sort last.
                if (result < 0)
                {
                    return 1;
                }
                return -1;
            }

            return result; // For ascending sort direction
        }
    }
}

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Used for sort GroupRights in ascending order.
    /// </summary>
    [Serializable]
    public class GroupRightComparer : IComparer<GroupRight>
    {
        /// <summary>
        /// Stores the sorting direction.
        /// </summary>
        private ListSortDirection _SortDirection;

        /// <summary>
        /// Gets the sorting direction.
        /// </summary>
        private ListSortDirection SortDirection
        {
            get
            {
                return _SortDirection;
            }
        }

        /// <summary>
        /// Initializes a new instance of the GroupRightComparer class.
        /// </summary>
        /// <param name="sortDirection">The direction of the sort.</param>
        public GroupRightComparer(ListSortDirection sortDirection)
        {
            _SortDirection = sortDirection;
        }

        /// <summary>
        /// Compare function used by Sort.
        /// </summary>
        /// <param name="groupRight1">The first group right.</param>
        /// <param name="groupRight2">The second group right.</param>
        /// <returns>A value indicating the relative order of the two group rights in the sorting direction; 0 if they are equal.</returns>
        public int Compare(GroupRight groupRight1, GroupRight groupRight2)
        {
            int compareResult = 0;

            // Nulls sort before any right.
            if (groupRight1 == null && groupRight2 == null)
            {
                compareResult = 0;
            }
            else if (groupRight1 == null)
            {
                compareResult = -1;
            }
            else if (groupRight2 == null)
            {
                compareResult = 1;
            }
            else
            {
                compareResult = groupRight1.GroupNumber.CompareTo(groupRight2.GroupNumber);
            }

            // Descending only flips the sign; equal items stay 0 so the sort is not disturbed.
            if (this.SortDirection == ListSortDirection.Descending && compareResult != 0)
            {
                if (compareResult >= 0)
                {
                    return -1;
                }

                return 1;
            }

            return compareResult;
        }
    }
}

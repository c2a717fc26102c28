using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    /// <summary>
    /// BlacklistEntryComparer. Orders null entries before others.
    /// </summary>
    [Serializable]
    public class BlacklistComparer : IComparer<BlacklistEntry>
    {
        /// <summary>
        /// GET: ListSortDirection
        /// </summary>
        private ListSortDirection SortDirection
        {
            get { return _SortDirection; }
        }
        private ListSortDirection _SortDirection;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="sortDirection">ListSortDirection</param>
        public BlacklistComparer(ListSortDirection sortDirection)
        {
            this._SortDirection = sortDirection;
        }

        #region IComparer<BlacklistEntry> Member

        /// <summary>
        /// Compares two entries with each other.
        /// </summary>
        /// <param name="blacklistEntry1">first blacklist entry</param>
        /// <param name="blacklistEntry2">second blacklist entry</param>
        /// <returns>direct comparison result.</returns>
        public int Compare(BlacklistEntry blacklistEntry1, BlacklistEntry blacklistEntry2)
        {
            int result = 0;

            // NOTE: This operation might be necessary, in case there occur
            // some empty rows in the data grid.
            if (blacklistEntry1 == null && blacklistEntry2 == null)
            {
                result = 0;
            }
            else if (blacklistEntry1 == null)
            {
                result = -1;
            }
            else if (blacklistEntry2 == null)
            {
                result = 1;
            }

            // Descending only flips the sign, sending nulls to the end.
            if (this.SortDirection == ListSortDirection.Descending)
            {
                if (result != 0)
                {
                    if (result >= 0)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return result;
                }
            }
            return result;
        }

        #endregion
    }
}

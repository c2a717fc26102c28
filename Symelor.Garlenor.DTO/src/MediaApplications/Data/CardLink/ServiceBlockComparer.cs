/*
 * Orders service blocks so that blacklist blocks come before every other kind. Blacklists are
 * ranked among themselves by media UID, then by validation type. Any two non-blacklist blocks
 * compare as equal, so their relative order is left to the sort algorithm. Nulls sort first in
 * ascending order. A descending comparer reverses every nonzero result, which puts non-blacklist
 * blocks ahead of blacklists and nulls last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// Sort comparer for Service Block collection
    /// </summary>
    [Serializable]
    public class ServiceBlockComparer : IComparer<ServiceBlock>
    {
        private ListSortDirection _SortDirection;
        private ListSortDirection SortDirection => _SortDirection;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sortDirection">Sort direction</param>
        public ServiceBlockComparer(ListSortDirection sortDirection)
        {
            _SortDirection = sortDirection;
        }

        /// <summary>
        /// Compare method
        /// </summary>
        /// <param name="serviceBlock1">First serviceBlock object</param>
        /// <param name="serviceBlock2">Second serviceBlock object</param>
        /// <returns>Compare result</returns>
        public int Compare(ServiceBlock serviceBlock1, ServiceBlock serviceBlock2)
        {
            int result = 0;

            if (serviceBlock1 == null && serviceBlock2 == null)
            {
                result = 0;
            }
            else if (serviceBlock1 == null)
            {
                result = -1;
            }
            else if (serviceBlock2 == null)
            {
                result = 1;
            }
            else
            {
                // The as-casts give null for any block that is not a blacklist, and these nulls
                // choose the branch below.
                ServiceBlockBlacklist firstBlacklist = serviceBlock1 as ServiceBlockBlacklist;
                ServiceBlockBlacklist secondBlacklist = serviceBlock2 as ServiceBlockBlacklist;

                if (firstBlacklist != null && secondBlacklist != null)
                {
                    // Blacklists with equal media UID fall through to the validation type.
                    result = firstBlacklist.MediaUid.CompareTo(secondBlacklist.MediaUid);

                    if (result == 0)
                    {
                        result = firstBlacklist.ValidationType.CompareTo(secondBlacklist.ValidationType);
                    }
                }
                else if (firstBlacklist != null)
                {
                    // Only the first block is a blacklist, so it comes first.
                    result = -1;
                }
                else if (secondBlacklist != null)
                {
                    result = 1;
                }
                else
                {
                    // Returns early. With a result of 0 the descending step would change nothing
                    // anyway.
                    return 0;
                }
            }

            // Do the reverse comparison if the sort direction is descending
            if (SortDirection == ListSortDirection.Descending
                && result != 0)
            {
                // Descending maps a negative result to 1 and a positive one to -1. For example, a
                // blacklist compared with a non-blacklist block gives -1 ascending and 1 here.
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

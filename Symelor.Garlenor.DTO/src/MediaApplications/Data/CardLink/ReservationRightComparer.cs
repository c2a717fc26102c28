/*
 * Orders reservation rights by group or door number, then start time, end time and time profile
 * number, reading each key only when all earlier keys tie. ReservationRightCollection.Sort uses it
 * with ascending direction. Null entries sort before any right, and a descending comparer flips
 * every nonzero result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.CardLink
{
    /// <summary>
    /// Sort comparer for reservation right collection
    /// </summary>
    [Serializable]
    public class ReservationRightComparer : IComparer<ReservationRight>
    {
        /// <summary>
        /// Set once in the constructor and decides whether nonzero results get reversed.
        /// </summary>
        private ListSortDirection _SortDirection;
        private ListSortDirection SortDirection => _SortDirection;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sortDirection">Sort direction</param>
        public ReservationRightComparer(ListSortDirection sortDirection)
        {
            _SortDirection = sortDirection;
        }

        /// <summary>
        /// Compare method
        /// </summary>
        /// <param name="reservationRight1">First right object</param>
        /// <param name="reservationRight2">Second right object</param>
        /// <returns>Compare result</returns>
        public int Compare(ReservationRight reservationRight1, ReservationRight reservationRight2)
        {
            int result = 0;

            // Two nulls are equal, and a single null sorts first in ascending order.
            if (reservationRight1 == null && reservationRight2 == null)
            {
                result = 0;
            }
            else if (reservationRight1 == null)
            {
                result = -1;
            }
            else if (reservationRight2 == null)
            {
                result = 1;
            }
            else
            {
                result = reservationRight1.GroupOrDoorNumber.CompareTo(reservationRight2.GroupOrDoorNumber);

                if (result == 0)
                {
                    // Equal group numbers fall through to the start time. For example, two rights
                    // for group 12 starting at 08:00 and 09:00 give a negative result here.
                    result = reservationRight1.FromDateTime.Value.CompareTo(reservationRight2.FromDateTime.Value);

                    if (result == 0)
                    {
                        result = reservationRight1.ToDateTime.Value.CompareTo(reservationRight2.ToDateTime.Value);

                        if (result == 0)
                        {
                            result = reservationRight1.TimeProfileNumber.CompareTo(reservationRight2.TimeProfileNumber);
                        }
                    }
                }
            }

            // Do the reverse comparison if the sort direction is descending
            if (SortDirection == ListSortDirection.Descending
                && result != 0)
            {
                // Descending returns exactly 1 or -1 rather than negating the value. Ties (0) are
                // left as they are.
                if (result < 0)
                {
                    return 1;
                }
                return -1;
            }

            // Ascending passes the CompareTo value through, so its magnitude need not be 1.
            return result; // For ascending sort direction
        }
    }
}

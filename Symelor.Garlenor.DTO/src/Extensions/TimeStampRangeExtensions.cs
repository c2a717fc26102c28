using System;
using System.Collections.Generic;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.Extensions
{
    /// <summary>
    /// Static class for extending C#-Object 'List of TimeStampRange'
    /// </summary>
    public static class TimeStampRangeExtensions
    {
        /// <summary>
        /// Sorts List for entries descending
        /// </summary>
        /// <param name="value">List of TimeStampRange</param>
        public static void SortForDownloading(this List<TimeStampRange> value)
        {
            // A null list is ignored; otherwise the list is sorted in place, newest range first.
            if (value != null)
            {
                // DTOs will serialized in same order as stored in List, g.e. PD2259
                value.Sort(new TimeStampRangeComparer());
            }
        }


        /// <summary>
        /// Implementation of IComparer for TimeStampRange-Objects, defining the correct sorting order
        /// </summary>
        private class TimeStampRangeComparer : IComparer<TimeStampRange>
        {
            /// <summary>
            /// Compare X and Y for sorting of Entries
            /// </summary>
            /// <returns>Comparison result for descending order</returns>
            public int Compare(TimeStampRange x, TimeStampRange y)
            {
                // Relies on TimeStampRange's own ordering; a null x throws here.
                int nResult = x.CompareTo(y);

                // Invert the result
                if (nResult < 0)
                {
                    // Reverses the natural order so that greater ranges come first.
                    return 1;
                }
                else if (nResult > 0)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

    }
}

using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Actuator;

namespace Symelor.Garlenor.DTO.Extensions
{
    /// <summary>
    /// Static class for extending C#-Object 'List of ActuatorMasterMediaB'
    /// </summary>
    public static class ActuatorMasterMediaBExtensions
    {
        /// <summary>
        /// Sorts List for entries regarding to Uid value descending
        /// </summary>
        /// <param name="value">List of ActuatorMasterMediaB</param>
        public static void SortForDownloading(this List<ActuatorMasterMediaB> value)
        {
            // A null list is skipped without an exception.
            if (value != null)
            {
                // DTOs will serialized in same order as stored in List, g.e. PD2259
                value.Sort(new ActuatorMasterMediaBComparer());
            }
        }


        /// <summary>
        /// Implementation of IComparer for ActuatorMasterMediaB-Objects, defining the correct sorting order
        /// </summary>
        private class ActuatorMasterMediaBComparer : IComparer<ActuatorMasterMediaB>
        {
            /// <summary>
            /// Compare X and Y for sorting of Entries
            /// </summary>
            /// <returns>Comparison result for descending order</returns>
            public int Compare(ActuatorMasterMediaB x, ActuatorMasterMediaB y)
            {
                // Descending order by Uid only. Equal Uids return 0, and List.Sort is not stable,
                // so the order among duplicates is unspecified.
                int nResult = x.Uid.CompareTo(y.Uid);

                // Invert the result
                if (nResult < 0)
                {
                    // Inverts the ascending Uid result to get descending order.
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

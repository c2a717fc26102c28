using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Actuator;

namespace Symelor.Garlenor.DTO.Extensions
{
    /// <summary>
    /// Static class for extending C#-Object 'List of ActuatorBlacklistEntry'
    /// </summary>
    public static class ActuatorBlacklistExtensions
    {
        /// <summary>
        /// Sorts List for entries regarding to UidType
        /// </summary>
        /// <param name="value">List of ActuatorBlacklistEntry</param>
        public static void SortForDownloading(this List<ActuatorBlacklistEntry> value)
        {
            // A null list is left as is and no exception is raised; an empty list sorts to itself.
            if (value != null)
            {
                // DTOs will serialized in same order as stored in List, g.e. PD2259
                value.Sort(new ActuatorBlacklistComparer());
            }
        }


        /// <summary>
        /// Implementation of IComparer for HSTs, defining the correct sorting order
        /// </summary>
        private class ActuatorBlacklistComparer : IComparer<ActuatorBlacklistEntry>
        {
            /// <summary>
            /// Compare X and Y for sorting of Entries
            /// CidAnySiteKey > KM, FM > SiteKey7-0
            /// </summary>
            /// <returns>Comparison result for descending order</returns>
            public int Compare(ActuatorBlacklistEntry x, ActuatorBlacklistEntry y)
            {
                // Calculate value for X
                int nUidTypeX = 0;
                // Ranks each UidType so that the sort is descending: CidAnySiteKey (15) first,
                // then Symelor and foreign media (8), then site keys 7 down to 0. Any UidType not
                // listed here keeps rank 0 and sorts together with CidSiteKey0.
                switch (x.UidType)
                {
                    // Both media kinds share rank 8, so among them only the Uid decides the order
                    // and the two kinds end up interleaved.
                    case UidType.UidSymelorMedia:
                    case UidType.UidForeignMedia:
                        nUidTypeX = 8;
                        break;

                    case UidType.CidSiteKey0:
                        nUidTypeX = 0;
                        break;
                    case UidType.CidSiteKey1:
                        nUidTypeX = 1;
                        break;
                    case UidType.CidSiteKey2:
                        nUidTypeX = 2;
                        break;
                    case UidType.CidSiteKey3:
                        nUidTypeX = 3;
                        break;
                    case UidType.CidSiteKey4:
                        nUidTypeX = 4;
                        break;
                    case UidType.CidSiteKey5:
                        nUidTypeX = 5;
                        break;
                    case UidType.CidSiteKey6:
                        nUidTypeX = 6;
                        break;
                    case UidType.CidSiteKey7:
                        nUidTypeX = 7;
                        break;

                    // Rank 15 leaves a gap above 8, so new ranks can be slotted in without
                    // renumbering the existing ones.
                    case UidType.CidAnySiteKey:
                        nUidTypeX = 15;
                        break;
                }

                // Calculate value for Y
                int nUidTypeY = 0;
                switch (y.UidType)
                {
                    case UidType.UidSymelorMedia:
                    case UidType.UidForeignMedia:
                        nUidTypeY = 8;
                        break;

                    case UidType.CidSiteKey0:
                        nUidTypeY = 0;
                        break;
                    case UidType.CidSiteKey1:
                        nUidTypeY = 1;
                        break;
                    case UidType.CidSiteKey2:
                        nUidTypeY = 2;
                        break;
                    case UidType.CidSiteKey3:
                        nUidTypeY = 3;
                        break;
                    case UidType.CidSiteKey4:
                        nUidTypeY = 4;
                        break;
                    case UidType.CidSiteKey5:
                        nUidTypeY = 5;
                        break;
                    case UidType.CidSiteKey6:
                        nUidTypeY = 6;
                        break;
                    case UidType.CidSiteKey7:
                        nUidTypeY = 7;
                        break;

                    case UidType.CidAnySiteKey:
                        nUidTypeY = 15;
                        break;
                }

                // Calculate result
                int nResult = nUidTypeX.CompareTo(nUidTypeY);

                // If types are equal consider the uids
                if (nResult == 0)
                {
                    // Ties on rank are broken by Uid. A null Uid on x throws here; the comparer
                    // has no null handling for either the entry or its Uid.
                    nResult = x.Uid.CompareTo(y.Uid);
                }

                // Invert the result
                if (nResult < 0)
                {
                    // Swapping the sign turns ascending order into descending. Returning -nResult
                    // would give the wrong result if CompareTo ever returned int.MinValue, and
                    // mapping to exactly ±1 avoids that.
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

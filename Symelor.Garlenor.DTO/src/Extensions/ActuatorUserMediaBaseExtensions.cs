using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Actuator;

namespace Symelor.Garlenor.DTO.Extensions
{
    /// <summary>
    /// Static class for extending C#-Object 'List of ActuatorUserMedia'
    /// </summary>
    public static class ActuatorUserMediaBaseExtensions
    {
        /// <summary>
        /// Sorts List for entries regarding to UidType
        /// </summary>
        /// <param name="value">List of ActuatorUserMedia</param>
        public static void SortForDownloading(this List<ActuatorUserMedia> value)
        {
            // A null list is skipped; the list is sorted in place.
            if (value != null)
            {
                // DTOs will serialized in same order as stored in List, g.e. PD2259
                value.Sort(new ActuatorUserMediaComparer());
            }
        }

        /// <summary>
        /// Sorts List for entries regarding to UidType
        /// </summary>
        /// <param name="value">List of ActuatorUserMediaMultiOutput</param>
        public static void SortForDownloading(this List<ActuatorUserMediaMultiOutput> value)
        {
            // Same rules as the single-output overload; both overloads share the static Compare
            // below.
            if (value != null)
            {
                // DTOs will serialized in same order as stored in List, g.e. PD2259
                value.Sort(new ActuatorUserMediaMultiOutputComparer());
            }
        }


        /// <summary>
        /// Implementation of IComparer for ActuatorUserMedias, defining the correct sorting order
        /// </summary>
        private class ActuatorUserMediaComparer : IComparer<ActuatorUserMedia>
        {
            /// <summary>
            /// Compare X and Y for sorting of Entries
            /// CidAnySiteKey > KM, FM > SiteKey7-0
            /// </summary>
            /// <returns>Comparison result for descending order</returns>
            public int Compare(ActuatorUserMedia x, ActuatorUserMedia y)
            {
                // Delegates to the shared ranking, so both list types always download in the same
                // order.
                return ActuatorUserMediaBaseExtensions.Compare(x, y);
            }
        }

        /// <summary>
        /// Implementation of IComparer for ActuatorUserMediasMultiOutput, defining the correct sorting order
        /// </summary>
        private class ActuatorUserMediaMultiOutputComparer : IComparer<ActuatorUserMediaMultiOutput>
        {
            /// <summary>
            /// Compare X and Y for sorting of Entries
            /// CidAnySiteKey > KM, FM > SiteKey7-0
            /// </summary>
            /// <returns>Comparison result for descending order</returns>
            public int Compare(ActuatorUserMediaMultiOutput x, ActuatorUserMediaMultiOutput y)
            {
                return ActuatorUserMediaBaseExtensions.Compare(x, y);
            }
        }

        /// <summary>
        /// Compare X and Y for sorting of Entries
        /// CidAnySiteKey > KM, FM > SiteKey7-0
        /// </summary>
        /// <returns>Comparison result for descending order</returns>
        private static int Compare(ActuatorUserMediaBase x, ActuatorUserMediaBase y)
        {
            // Calculate value for X
            int nUidTypeX = 0;

            // Rank per UidType, highest first after the inversion below: CidAnySiteKey 15, Symelor
            // and foreign media 8, CidSiteKey7..0 as 7..0. Unlisted types fall back to 0 and tie
            // with CidSiteKey0. This table must stay identical to the one in
            // ActuatorBlacklistExtensions.
            switch (x.UidType)
            {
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

                case UidType.CidAnySiteKey:
                    nUidTypeX = 15;
                    break;
            }

            // Calculate value for Y
            int nUidTypeY = 0;
            switch (y.UidType)
            {
                // Symelor and foreign media share a rank, so they are ordered only by Uid among
                // themselves.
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
                // Equal ranks fall back to Uid order. A null x or x.Uid throws a
                // NullReferenceException.
                nResult = x.Uid.CompareTo(y.Uid);
            }

            // Invert the result
            if (nResult < 0)
            {
                // Maps the ascending result to exactly ±1 or 0, reversed, which yields descending
                // order.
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

using System;
using System.Collections.Generic;

using Symelor.Garlenor.DTO.Actuator;

namespace Symelor.Garlenor.DTO.Extensions
{
    /// <summary>
    /// Provides extension methods for lists of <see cref="ActuatorMaintenanceMedia"/>.
    /// </summary>
    public static class ActuatorMaintenanceMediaExtension
    {
        /// <summary>
        /// Sorts the list in place. A null list is ignored.
        /// </summary>
        public static void SortForDownloading(this List<ActuatorMaintenanceMedia> value)
        {
            if (value != null)
            {
                value.Sort(new ActuatorMaintenanceMediaComparer());
            }
        }

        /// <summary>
        /// Comparer to sort maintenance media in the right order for the Actuator.
        /// </summary>
        private class ActuatorMaintenanceMediaComparer : IComparer<ActuatorMaintenanceMedia>
        {
            /// <summary>
            /// Orders the media in descending order: UidType first, then Uid. When x or y has NotSet or
            /// UidForeignMedia, the type step is skipped and only Uid decides.
            /// </summary>
            public int Compare(ActuatorMaintenanceMedia x, ActuatorMaintenanceMedia y)
            {
                // 1) default comparison
                int compareValue = 0;

                // The type comparison is used only when neither side is NotSet or foreign.
                if (x.UidType != UidType.NotSet && x.UidType != UidType.UidForeignMedia
                    && y.UidType != UidType.NotSet && y.UidType != UidType.UidForeignMedia)
                {
                    compareValue = x.UidType.CompareTo(y.UidType);
                }

                // 2) further fine-granular comparison
                if (compareValue == 0)
                {
                    compareValue = x.Uid.CompareTo(y.Uid);
                }

                // The result is inverted to give the descending order.
                if (compareValue < 0)
                {
                    return 1;
                }
                else if (compareValue > 0)
                {
                    return -1;
                }

                return 0;
            }
        }
    }
}

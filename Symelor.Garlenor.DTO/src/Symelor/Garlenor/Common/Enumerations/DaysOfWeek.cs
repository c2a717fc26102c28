using System;

namespace Symelor.Garlenor.Common.Enumerations
{
    /// <summary>
    /// The weekdays a time window applies to, one bit a day from Sunday; the bits are those of
    /// the actuator files.
    /// </summary>
    [Flags]
    public enum DaysOfWeek : byte
    {
        Never = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        Always = 127
    }
}

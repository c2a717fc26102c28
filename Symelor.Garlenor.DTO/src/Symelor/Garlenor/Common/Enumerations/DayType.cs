using System;

namespace Symelor.Garlenor.Common.Enumerations
{
    /// <summary>
    /// The kinds of day a time window applies to; the bits are those of the actuator files.
    /// </summary>
    [Flags]
    public enum DayType : byte
    {
        NormalDay = 0x01,
        Holiday = 0x02,
        SpecialDay = 0x04
    }
}

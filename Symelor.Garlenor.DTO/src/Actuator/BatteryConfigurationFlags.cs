/*
 * Byte flag set; bits 0x04 and 0x08 have no member, and TraceBackWriteEnabled uses 0x10.
 */
using System;

namespace Symelor.Garlenor.DTO.Actuator
{
    [Flags]
    public enum BatteryConfigurationFlags : byte
    {
        TimeCompensationEnabled = 0x01,
        TemperatureCompensationEnabled = 0x02,
        TraceBackWriteEnabled = 0x10
    }
}

/*
 * Byte flag set that defines only one bit, 0x01.
 */
using System;

namespace Symelor.Garlenor.DTO.Actuator
{
    [Flags]
    [PD1460Compatible]
    public enum CabinetlockSettings : byte
    {
        [PD1460Compatible]
        WatchModeActive = 0x01,
    }
}

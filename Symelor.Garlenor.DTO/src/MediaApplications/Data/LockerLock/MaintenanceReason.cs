/*
 * Byte flags TimeLost 0x10 and BatteryLow 0x40, which together give 0x50.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.LockerLock
{
    [Flags]
    public enum MaintenanceReason : byte
    {
        NoMaintenance = 0x00,
        TimeLost = 0x10,
        BatteryLow = 0x40
    }
}

/*
 * Bits 0 to 2 hold a locker amount from 1 to 4, while 0x08 and 0x10 mark maintenance information
 * and a function addon.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.LockerLock
{
    [Flags]
    public enum StructureInformation : byte
    {
        LockerAmount1 = 0x01,
        LockerAmount2 = 0x02,
        LockerAmount3 = 0x03,
        LockerAmount4 = 0x04,
        MaintenanceInformation = 0x08,
        FunctionAddon = 0x10
    }
}

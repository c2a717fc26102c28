/*
 * A byte in which bits 0 to 2 hold an open counter from 0 to 7 and bit 7 marks maintenance
 * information. Masking with 0x07 reads the counter, so 0x85 is counter 5 plus 0x80.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.LockerLock
{
    [Flags]
    public enum FunctionAddon : byte
    {
        NoFunctionAddon = 0x00,
        OpenCounter0 = 0x00,
        OpenCounter1 = 0x01,
        OpenCounter2 = 0x02,
        OpenCounter3 = 0x03,
        OpenCounter4 = 0x04,
        OpenCounter5 = 0x05,
        OpenCounter6 = 0x06,
        OpenCounter7 = 0x07,
        PontentialOksMaintenanceInformation = 0x80
    }
}

/*
 * Flag set; 0x03 activates both the peripheral and the central role.
 */
using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [Flags]
    public enum BluetoothRoleBitmap : byte
    {
        PeripheralRoleActivated = 0x01,
        CentralRoleActivated = 0x02,
    }
}

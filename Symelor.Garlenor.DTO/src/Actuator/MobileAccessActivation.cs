/*
 * Byte flag set; both bits can be set together as 0x03 for BLE and NFC.
 */
using System;

namespace Symelor.Garlenor.DTO.Actuator
{
    [Flags]
    [PD1460Compatible]
    public enum MobileAccessActivation : byte
    {
        [PD1460Compatible] BleAccessActivated = 0x01,
        [PD1460Compatible] NfcAccessActivated = 0x02,
    }
}

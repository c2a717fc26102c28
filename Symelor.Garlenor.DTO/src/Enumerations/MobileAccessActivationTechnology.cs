/*
 * Byte flags for mobile-access activation: BLE 0x01, NFC 0x02, and both together 0x03.
 */
using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [Flags]
    public enum MobileAccessActivationTechnology : byte
    {
        BluetoothLowEnergy = 0X01,
        NearFieldCommunication = 0X02,
    }
}

/*
 * Four-byte feature bitmap with one member for each bit from 0 to 31. Bits 0 to 13 name features,
 * and bits 14 to 31 carry RfuBit placeholder names. Because every bit has a member, ToString on
 * any nonzero value lists names instead of falling back to a number. For example,
 * RealTimeClockAvailable | OssSupported = 0x0101.
 */
using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [System.Flags]
    public enum AdditionalFeature : uint
    {
        /// <summary>
        /// Written as 0x0001 while the other members use eight digits, but it is the same bit 0.
        /// </summary>
        RealTimeClockAvailable = 0x0001,
        AriosCompatibleFirmware = 0x00000002,
        CardLinkSupported = 0x00000004,
        CustomCidDefinitionSupported = 0x00000008,
        PassLockSupported = 0x00000010,
        EscapeReturnSupported = 0x00000020,
        DisableAccessDeniedBeepSupported = 0x00000040,
        AccessOnCardSupported = 0x00000080,
        OssSupported = 0x00000100,
        MobileAccessSupported = 0x00000200,
        BluetoothLowEnergySupported = 0x00000400,
        WirelessSupported = 0x00000800,
        CardLinkUpdateSupported = 0x00001000,
        TouchGoSupported = 0x00002000,
        RfuBit14 = 0x00004000,
        RfuBit15 = 0x00008000,
        RfuBit16 = 0x00010000,
        RfuBit17 = 0x00020000,
        RfuBit18 = 0x00040000,
        RfuBit19 = 0x00080000,
        RfuBit20 = 0x00100000,
        RfuBit21 = 0x00200000,
        RfuBit22 = 0x00400000,
        RfuBit23 = 0x00800000,
        RfuBit24 = 0x01000000,
        RfuBit25 = 0x02000000,
        RfuBit26 = 0x04000000,
        RfuBit27 = 0x08000000,
        RfuBit28 = 0x10000000,
        RfuBit29 = 0x20000000,
        RfuBit30 = 0x40000000,
        RfuBit31 = 0x80000000,
    }
}

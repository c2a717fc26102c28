/*
 * A ushort flag word for peripherals in which bits 0 to 5 name devices and bits 6 to 15 are
 * reserved.
 */
using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [Flags]
    public enum Periphery: ushort
    {
        SModule = 0X0001,
        PassMode = 0X0002,
        RCID = 0X0004,
        AirLink = 0X0008,
        BluetoothLowEnergy = 0X0010,
        AirLinkDoorSensors = 0X0020,
        RfuBit6 = 0X0040,
        RfuBit7 = 0X0080,
        RfuBit8 = 0X0100,
        RfuBit9 = 0X0200,
        RfuBit10 = 0X0400,
        RfuBit11 = 0X0800,
        RfuBit12 = 0X1000,
        RfuBit13 = 0X2000,
        RfuBit14 = 0X4000,
        RfuBit15 = 0X8000,

        /// <summary>
        /// AllRfuBits (0xFFC0) covers bits 6 to 15, so value &amp; AllRfuBits is nonzero only when
        /// a reserved bit is set.
        /// </summary>
        AllRfuBits = 0XFFC0,
    }
}

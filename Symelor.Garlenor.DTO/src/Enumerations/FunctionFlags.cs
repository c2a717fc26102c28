/*
 * A 16-bit flag word in which bit 0 enables Bluetooth Low Energy mobile access and bits 1 to 15
 * are reserved.
 */
using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [Flags]
    public enum FunctionFlags : ushort
    {
        None = 0X0000,
        MobileAccessBluetoothLowEnergy = 0X0001,
        RfuBit1 = 0X0002,
        RfuBit2 = 0X0004,
        RfuBit3 = 0X0008,
        RfuBit4 = 0X0010,
        RfuBit5 = 0X0020,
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
        /// AllRfuBits (0xFFFE) is every bit except bit 0, so value &amp; AllRfuBits is nonzero
        /// whenever any reserved bit is set.
        /// </summary>
        AllRfuBits = 0XFFFE,
    }
}

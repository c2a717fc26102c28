/*
 * Byte flags in which only bit 0 has a meaning (reactivate office), and each RfuBitN is 1 << N for
 * N from 1 to 7.
 */
using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [Flags]
    public enum TimeProOfficeSettings : byte
    {
        None = 0x00,
        ReactivateOffice = 0x01,
        RfuBit1 = 0x02,
        RfuBit2 = 0x04,
        RfuBit3 = 0x08,
        RfuBit4 = 0x10,
        RfuBit5 = 0x20,
        RfuBit6 = 0x40,
        RfuBit7 = 0x80
    }
}

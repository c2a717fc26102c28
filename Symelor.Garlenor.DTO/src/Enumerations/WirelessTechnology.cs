/*
 * Ushort flags with one bit per wireless technology, from 0x01 to 0x20, in the same order as
 * WirelessTechnologyPriority.
 */
using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [Flags]
    public enum WirelessTechnology: ushort
    {
        LegicPrime = 0X0001,
        Iso15693 = 0X0002,
        Iso14443A = 0X0004,
        Iso14443B = 0X0008,
        InsideContactless = 0X0010,
        Felica = 0X0020,
    }
}

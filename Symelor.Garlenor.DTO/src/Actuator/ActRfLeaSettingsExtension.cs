/*
 * Byte flag set for extra settings; CidModeEnabled is an alias of AnyCidActive, so both names mean
 * bit 0x01.
 */
using System;

namespace Symelor.Garlenor.DTO.Actuator
{
    [Flags]
    [PD1460Compatible]
    public enum ActRfLeaSettingsExtension : byte
    {
        [PD1460Compatible] AnyCidActive = 0x01,
        [PD1460Compatible] StampLengthCheckDisabled = 0x02,
        [PD1460Compatible] None = 0x00,
        [PD1460Compatible] CidModeEnabled = AnyCidActive,
    }
}

/*
 * Byte flags for Legic advant file types, one bit each; bit 0x40 is unassigned, so ThirdPartyMedia
 * takes the top bit 0x80.
 */
using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [Flags]
    public enum LegicAdvantFileType : byte
    {
        Identification = 0x01,
        CardLink = 0x02,
        ActuatorStatus = 0x04,
        TraceBack = 0x08,
        Oss = 0x10,
        FreeSelection = 0x20,
        ThirdPartyMedia = 0X80
    }
}

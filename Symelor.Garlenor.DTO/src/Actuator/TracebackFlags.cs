/*
 * Byte flag set that uses only the top three bits, 0x20, 0x40 and 0x80, while TracebackDisabled is
 * zero, the value with no flag set. Traceback plus media traceback gives 0x80 | 0x20 = 0xA0.
 */
using System;

namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    [Flags]
    [global::System.Runtime.Serialization.DataContract]
    public enum TracebackFlags : byte
    {
        [PD1460Compatible] [global::System.Runtime.Serialization.EnumMember] TracebackDisabled      = 0, // 0x00
        [PD1460Compatible] [global::System.Runtime.Serialization.EnumMember] MediaTracebackEnabled   = 0x20, // 0x20 (new since PD1460)
        [PD1460Compatible] [global::System.Runtime.Serialization.EnumMember] TracebackFulleventEnabled = 0x40, // fullevent traceback
        [PD1460Compatible] [global::System.Runtime.Serialization.EnumMember] TracebackEnabled         = 0x80, // 0x80
    };
}

/*
 * Two-byte flag set that mixes one enabling bit, 0x80, with three disabling bits, 0x10, 0x20 and
 * 0x40. ActuatorTracebackDisabled is zero, so it means that no bit is set rather than being a bit
 * of its own. For example, traceback enabled with visitor traceback disabled is 0x80 | 0x20 =
 * 0x00A0.
 */
using System;

namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [Flags]
    [global::System.Runtime.Serialization.DataContract]
    public enum TracebackSettings : ushort
    {
        [PD1364Compatible]  [global::System.Runtime.Serialization.EnumMember]
            ActuatorTracebackDisabled   = 0, // 0x0000
        [PD1364Compatible]  [global::System.Runtime.Serialization.EnumMember]
            TwinTimeTracebackDisabled   = 0x10, // 0x0010
        [PD1364Compatible]  [global::System.Runtime.Serialization.EnumMember]
            VisitorTracebackDisabled    = 0x20, // 0x0020 (new since PD1364)
        [PD1364Compatible]  [global::System.Runtime.Serialization.EnumMember]
            VirtualAuthTracebackDisabled = 0x40, // 0x0040 (new since PD1364)
        [PD1364Compatible]  [global::System.Runtime.Serialization.EnumMember]
            ActuatorTracebackEnabled    = 0x80 // 0x0080 (new since PD1364)
    };
}

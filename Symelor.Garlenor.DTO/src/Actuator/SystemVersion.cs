/*
 * Byte system version numbers 2 to 4, with 0 for unknown. Unknown, B4, GARLENOR_v1_11_3 and
 * Current are aliases, so Current resolves to V4 and B4 to V3.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    [global::System.Runtime.Serialization.DataContract]
    public enum SystemVersion : byte
    {
        [global::System.Runtime.Serialization.EnumMember] Unkown = 0,
        [PD1364Compatible]
        [global::System.Runtime.Serialization.EnumMember] V2 = 2,
        [PD1364Compatible]
        [global::System.Runtime.Serialization.EnumMember] V3 = 3,
        [PD1460Compatible]
        [global::System.Runtime.Serialization.EnumMember] V4 = 4,
        Unknown = Unkown,
        B4 = V3,
        GARLENOR_v1_11_3 = V3,
        Current = V4
    }
}

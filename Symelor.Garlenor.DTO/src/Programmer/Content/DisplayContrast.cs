/*
 * Display contrast as a data-contract byte with ten levels, 0 to 9. Each EnumMember is serialized
 * by its name, so a byte outside 0 to 9 has no member name to write.
 */
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    [DataContract]
    public enum DisplayContrast : byte
    {
        [EnumMember]
        Level0 = 0x00,
        [EnumMember]
        Level1 = 0x01,
        [EnumMember]
        Level2 = 0x02,
        [EnumMember]
        Level3 = 0x03,
        [EnumMember]
        Level4 = 0x04,
        [EnumMember]
        Level5 = 0x05,
        [EnumMember]
        Level6 = 0x06,
        [EnumMember]
        Level7 = 0x07,
        [EnumMember]
        Level8 = 0x08,
        [EnumMember]
        Level9 = 0x09
    }
}

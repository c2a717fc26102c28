using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    /// <summary>
    /// PD1460 volume configurations for buttons, display impulses and operation messages.
    /// </summary>
    [DataContract]
    public enum Volume : byte
    {
        /// <summary>
        /// Byte volume level; valid range runs from Mute 0 to 7.
        /// </summary>
        [EnumMember]
        Mute = 0x00,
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
        Level7 = 0x07
    }
}

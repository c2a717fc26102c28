/*
 * Data-contract backlight setting of Off 0, On 1 and Auto 0xFF, each serialized by its member
 * name.
 */
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    [DataContract]
    public enum DisplayBacklight : byte
    {
        [EnumMember]
        Off = 0x00,
        [EnumMember]
        On = 0x01,
        [EnumMember]
        Auto = 0xFF
    }
}

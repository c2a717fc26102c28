/*
 * Byte OSS version in which Version1_1 aliases OSSVersion1, value 0x01.
 */
namespace Symelor.Garlenor.DTO.MediaApplications.Data.OSS
{
    public enum OSSVersion : byte
    {
        OSSVersion1 = 0x01,
        Version1_1 = OSSVersion1
    }
}

/*
 * Byte codes 0 to 2 that select how a DESFire application is encrypted, with AES at 2.
 */
namespace Symelor.Garlenor.DTO.Configurations
{
    [MediaCompatible]
    public enum DesfireAppEncryption : byte
    {
        [MediaCompatible]
        Des3DesEncryption   = 0,
        [MediaCompatible]
        TripleK3DesEncryption = 0x1,
        [MediaCompatible]
        AesEncryption       = 0x2,
    }
}

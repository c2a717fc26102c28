/*
 * Byte key options in which values 3 to 6 pick an algorithm, while 0x10 and 0x80 are separate bits
 * that combine with it, so Aes128 | KeyIsDerivedFromUid is 0x84.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings
{
    [Flags]
    public enum KeyOption : byte
    {
        TripleDes = 0x03,
        Aes128 = 0x04,
        Aes256 = 0x05,
        MifareCrypto1 = 0x06,
        FingerprintEnabled = 0x10,
        KeyIsDerivedFromUid = 0x80,
        KeyNotDefined = 0x00,
    }
}

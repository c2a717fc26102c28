/*
 * Bit flags for encryption and authentication choices that can be combined.
 */
using System;

namespace Symelor.Garlenor.LegicAdvant2000.Enums
{
    /// <summary>
    /// The low nibble holds the encryption bits and the high nibble the authentication bits, so
    /// DesEncryption | HmacMd5 is 0x22.
    /// </summary>
    [Flags]
    public enum Algo : byte
    {
        NoEncryption      = 0x01,
        DesEncryption     = 0x02,
        TripleDesEncryption = 0x04,
        ReservedEncryption = 0x08,

        NoAuthentification = 0x10,
        HmacMd5 = 0x20,
        ReservedAuthentification = 0x40
    }
}

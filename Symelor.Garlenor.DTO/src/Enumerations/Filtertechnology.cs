/*
 * Flags selecting Legic (1), Mifare (2), or both (3), with None as 0.
 */
using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [Flags]
    public enum Filtertechnology
    {
        None,
        Legic = 0x0001,
        Mifare = 0x0002
    }
}

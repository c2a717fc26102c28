/*
 * Chooses decimal, hexadecimal or both for showing a nullable UInt32, valued 0 to 2. DecOnly is
 * the default.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Utility
{
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    public enum NullableUInt32Format
    {
        DecOnly,
        HexOnly,
        DecHex
    }
}

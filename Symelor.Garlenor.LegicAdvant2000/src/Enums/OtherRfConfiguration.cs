/*
 * Flags byte with None as zero and Enable as the 0x80 bit.
 */
using System;

namespace Symelor.Garlenor.LegicAdvant2000.Enums;

[Flags]
public enum OtherRfConfiguration : byte
{
  None = 0x00,
  Enable = 0x80,
}

/*
 * Flags byte whose only defined bit is Enable, the high bit 0x80.
 */
using System;

namespace Symelor.Garlenor.LegicAdvant2000.Enums;

[Flags]
public enum LegicRfConfiguration : byte
{
  Enable = 0x80,
}

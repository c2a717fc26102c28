/*
 * Flag bits for RF standards, and all three set together give 0x07.
 */
using System;

namespace Symelor.Garlenor.LegicAdvant2000.Enums;

[Flags]
public enum RfStandard : byte
{
  LegicRfStandard = 0x01,
  Iso15693 = 0x02,
  Iso14443A = 0x04,
}

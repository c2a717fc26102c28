/*
 * Flag bits for ISO 14443A configuration that combine with bitwise OR, so Enable plus
 * AntiCollisionOn gives 0xA0.
 */
using System;

namespace Symelor.Garlenor.LegicAdvant2000.Enums;

[Flags]
public enum Iso14443AConfiguration : byte
{
  AntiCollisionOn = 0x20,
  AmplitudeModulation28ppU = 0x10,
  Enable = 0x80,
}

/*
 * Flag bits for ISO 15693 configuration, one for each bit from 0x01 to 0x80, so Enable plus
 * DataRateHigh combine to 0x81.
 */
using System;

namespace Symelor.Garlenor.LegicAdvant2000.Enums;

[Flags]
public enum Iso15693Configuration : byte
{
  DataRateHigh = 0x01,
  SingleSubcarrier = 0x02,
  ModulationFull = 0x04,
  DataCodingMode256 = 0x08,
  AmplitudeModulation28ppU = 0x10,
  AntiCollisionOn1 = 0x20,
  AntiCollisionOn2 = 0x40,
  Enable = 0x80,
}

/*
 * Byte type codes 0x01–0x04, and since no member is zero, default(LegicAdvantSmType) has no name.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum LegicAdvantSmType : byte
{
  Sc2140 = 0x01,
  Sc2240 = 0x02,
  Sc2560 = 0x03,
  Sc2570 = 0x04,
}

/*
 * Byte series code, where 0x00 is reserved and 0x01 is the only defined series.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum LegicAdvantSerie : byte
{
  Reserved = 0x00,
  LegicAdvant2000 = 0x01,
}

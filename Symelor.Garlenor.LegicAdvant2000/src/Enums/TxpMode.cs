/*
 * Transponder mode bytes, numbered one after another from 0x00 to 0x04.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum TxpMode : byte
{
  TxpLegic = 0x00,
  TxpChuid = 0x01,
  TransparentMode = 0x02,
  MifareClassic = 0x03,
  MifareUltralight = 0x04,
}

/*
 * Transponder RF standard bytes that are not flags like RfStandard, so ISO 14443A is 0x30 here
 * rather than 0x04.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum TxpRfStandard : byte
{
  LegicRfStandard = 0x10,
  Iso15693 = 0x20,
  InsideContactless = 0x21,
  Iso14443A = 0x30,
}

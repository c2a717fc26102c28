/*
 * Transponder type bytes, where NoTxpInField is 0x10 and no member has the value zero.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum StatusTxpState : byte
{
  Mim022 = 0x20,
  Mim256 = 0x22,
  Mim1024 = 0x23,
  Txp_Iso15693_Iso14443A_InsideContactless = 0x30,
  NoTxpInField = 0x10,
}

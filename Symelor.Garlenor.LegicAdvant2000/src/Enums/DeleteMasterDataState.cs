/*
 * Byte result of deleting master data: 0x00 is Ok and 0x01 is WrongNumber.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum DeleteMasterDataState : byte
{
  Ok = 0x00,
  WrongNumber = 0x01,
}

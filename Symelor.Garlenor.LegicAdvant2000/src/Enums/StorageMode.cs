/*
 * Write mode bytes, where Eeprom, Fixed and Indexed are all aliases for 0x00.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum StorageMode : byte
{
  PermanentTemporaryWrite = 0x00,
  TemporaryWrite = 0x01,
  Eeprom = PermanentTemporaryWrite,
  Fixed = PermanentTemporaryWrite,
  Indexed = PermanentTemporaryWrite,
}

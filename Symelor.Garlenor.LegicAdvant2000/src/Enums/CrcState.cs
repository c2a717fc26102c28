/*
 * Byte-backed CRC operation results, where only 0x00 is Ok and every other value names a failure.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum CrcState : byte
{
  Ok = 0x00,
  WrongAddressRange = 0x01,
  CommunicationLost = 0x40,
  UnknownSegmentType = 0x50,
  AccessDenied = 0x60,
  WrongSegmentType = 0x68,
}

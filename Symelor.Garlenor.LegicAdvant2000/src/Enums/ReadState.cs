/*
 * Read result bytes, where unlike CrcState, 0x01 is CrcCheckFailed and WrongAddressRange is 0x02.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum ReadState : byte
{
  Ok = 0x00,
  CrcCheckFailed = 0x01,
  WrongAddressRange = 0x02,
  CommunicationLost = 0x40,
  UnknownSegmentType = 0x50,
  AccessDenied = 0x60,
  WrongSegmentType = 0x68,
}

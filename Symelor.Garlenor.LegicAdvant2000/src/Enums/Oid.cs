/*
 * Byte object identifiers grouped by high nibble: 0x0x for system, 0x1x for launch and master
 * data, 0x2x for auto-read and 0x5x for RTC.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum Oid : byte
{
  SystemInfo = 0x00,
  SystemOptions = 0x01,
  InterfaceOptions = 0x02,
  InterfaceKeys = 0x03,
  SrvInterfaceAccessControl = 0x04,
  RfidOptions = 0x05,
  SystemPowerControl = 0x06,
  WatchEventMask = 0x07,
  WatchEventOptions = 0x08,
  LaunchData = 0x10,
  MasterData = 0x11,
  MasterTimeout = 0x12,
  AutoReadOptions = 0x21,
  AutoReadSearchPattern = 0x22,
  AutoReadDataWindow = 0x23,
  CashValueOptions = 0x30,
  UserData = 0x40,
  UserKeys = 0x41,
  RtcDateTime = 0x50,
  RtcAlarm = 0x51,
  /// <summary>
  /// These four aliases reuse existing values, so ToString on 0x00 or 0x41 may return either name.
  /// </summary>
  ParameterReader = SystemInfo,
  Legic_OS_Version = SystemInfo,
  SerialNumber = SystemInfo,
  User = UserKeys,
}

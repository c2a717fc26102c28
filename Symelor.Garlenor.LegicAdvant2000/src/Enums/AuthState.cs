/*
 * Byte-backed authentication result codes, where only zero is named Ok.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum AuthState : byte
{
  Ok = 0x00,
  CommunicationLost = 0x40,
  InterfaceSecurityError = 0xE0,
  SysAnswerFromReset = 0xF0,
  SysReceiveError = 0xF1,
  SysLocked = 0xF2,
}

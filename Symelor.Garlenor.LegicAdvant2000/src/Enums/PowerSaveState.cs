/*
 * Power-save result bytes that share the 0x40 and 0xF0–0xF2 codes with AuthState.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum PowerSaveState : byte
{
  Ok = 0x00,
  CommunicationLost = 0x40,
  SysAnswerFromReset = 0xF0,
  SysReceiveError = 0xF1,
  SysLocked = 0xF2,
}

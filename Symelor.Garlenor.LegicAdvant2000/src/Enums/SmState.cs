/*
 * Byte states whose values are not in ascending order, e.g. SysReceiveError 0x13 follows
 * AnswerFromReset 0xF0, and Ok and Idle alias SysOk.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum SmState : byte
{
  SysOk = 0x00,
  SysInitActive = 0x11,
  SmBusy = 0x14,
  Sm100MuxDisabled = 0xD3,
  Sm100DisabledSysInitActive = 0xD4,
  AnswerFromReset = 0xF0,
  SysReceiveError = 0x13,
  SmLocked = 0x4B,
  Ok = SysOk,
  Idle = SysOk,
}

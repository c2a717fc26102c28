/*
 * General status byte grouped by range: 0x0x are states, 0x2x command errors, 0x3x busy states,
 * 0x40–0x71 communication and segment errors, and 0xE0–0xF9 system errors.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum StatusState : byte
{
  Ok = 0x00,
  WaitTxp = 0x01,
  Launching = 0x02,
  CommunicationLocked = 0x03,
  CommunicationLockedWaitTxp = 0x04,
  InvalidCommand = 0x20,
  InvalidCommandLength = 0x21,
  InvalidSyntax = 0x22,
  WrongCommand = 0x23,
  MuxDisabled = 0x24,
  BusyWaitingTxp = 0x30,
  BusyLaunching = 0x31,
  CommunicationLost = 0x40,
  UnknownSegmentType = 0x50,
  CorruptMedia = 0x51,
  CorruptSegment = 0x52,
  AccessDenied = 0x60,
  AuthorisationMissing = 0x61,
  WrongSegmentType = 0x68,
  SegmentNotFound = 0x70,
  SegmentSpaceNotAvailable = 0x71,
  /// <summary>
  /// 0xE0 and 0xF0–0xF2 carry the same names as in AuthState, so casting such an AuthState value to
  /// this enum keeps its name.
  /// </summary>
  InterfaceSecurityError = 0xE0,
  SysAnswerFromReset = 0xF0,
  SysReceiveError = 0xF1,
  SysLocked = 0xF2,
  SysGeneralError = 0xF3,
  BootloaderAnswerFromReset = 0xF8,
  FatalError = 0xF9,
}

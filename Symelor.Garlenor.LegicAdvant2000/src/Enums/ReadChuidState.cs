/*
 * CHUID read results: 0x01–0x02 are tag errors, 0x80 is a format violation and 0xF0–0xF2 are
 * system codes.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum ReadChuidState : byte
{
  Ok = 0x00,
  TagNotFound = 0x01,
  WrongTag = 0x02,
  CommunicationLost = 0x40,
  DataFormatViolation = 0x80,
  SysAnswerFromReset = 0xF0,
  SysReceiveError = 0xF1,
  SysLocked = 0xF2,
}

/*
 * Transponder info result bytes, where Okay aliases Ok, so both names read 0x00.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum GetTxpInfoState : byte
{
  Ok = 0x00,
  CommunicationLost = 0x40,
  Okay = Ok,
  KeylockActive = 0x01,
}

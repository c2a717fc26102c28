/*
 * Transponder result bytes, where Okay, Available and SelectedTxpContactless are aliases for Ok
 * (0x00).
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum TxpState : byte
{
  Ok = 0x00,
  TxpInconsistent = 0x01,
  TxpNotFound = 0x02,
  Error = 0x03,
  ModeNotSupported = 0x04,
  UnknownSegmentType = 0x50,
  CorruptMedia = 0x51,
  Okay = Ok,
  Available = Ok,
  SelectedTxpContactless = Ok,
}

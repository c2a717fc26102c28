/*
 * Set-parameter results, which are numbered differently from GetParameterState, for example
 * InvalidIndex is 0x02 here.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum SetParameterState : byte
{
  Ok = 0x00,
  OkReset = 0x01,
  InvalidIndex = 0x02,
  InvalidObject = 0x03,
  WrongObject = 0x04,
  ObjectReadonly = 0x05,
  OK = Ok,
  Successfully = Ok,
}

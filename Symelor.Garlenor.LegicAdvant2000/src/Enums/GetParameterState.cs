/*
 * Get-parameter result bytes, where Okay and OkReadable are aliases that share the zero value of
 * Ok.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum GetParameterState : byte
{
  Ok = 0x00,
  InvalidIndex = 0x01,
  InvalidObject = 0x02,
  ObjectReadonly = 0x03,
  Okay = Ok,
  OkReadable = Ok,
}

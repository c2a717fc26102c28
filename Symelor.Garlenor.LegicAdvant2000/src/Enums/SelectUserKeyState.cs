/*
 * User key selection results, where OK and UserKeyAvailable both equal Ok (0x00).
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum SelectUserKeyState : byte
{
  Ok = 0x00,
  InvalidUserKey = 0x01,
  WrongCommand = 0x23,
  OK = Ok,
  UserKeyAvailable = Ok,
}

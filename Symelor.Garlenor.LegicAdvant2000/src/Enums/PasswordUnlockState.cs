/*
 * Unlock result bytes, where ValidPassword, InvalidPassword and TemporarilyBlocked are aliases for
 * 0x00, 0x01 and 0x02.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum PasswordUnlockState : byte
{
  Unlocked = 0x00,
  PasswordNotSet = 0x01,
  AlreadyUnlocked = 0x02,
  ValidPassword = Unlocked,
  InvalidPassword = PasswordNotSet,
  TemporarilyBlocked = AlreadyUnlocked,
}

/*
 * Lock result bytes, where Disabled equals Locked and Enabled equals NoPasswordSet.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum PasswordLockState : byte
{
  Locked = 0x00,
  NoPasswordSet = 0x01,
  Disabled = Locked,
  Enabled = NoPasswordSet,
}

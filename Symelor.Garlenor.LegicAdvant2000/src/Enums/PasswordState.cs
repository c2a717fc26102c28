/*
 * Password result bytes 0x00–0x02, and each value can also be reached under one of the alias names
 * below.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum PasswordState : byte
{
  PasswordRemoved = 0x00,
  PasswordSet = 0x01,
  PasswordAlreadySetNotOverwrite = 0x02,
  Initialized = PasswordRemoved,
  Uninitialized = PasswordSet,
  Disabled = PasswordAlreadySetNotOverwrite,
}

/*
 * Unlock states 0 to 5, where Locked aliases LockedAndPasswordSet (3) and PIN_OK_Default aliases
 * UnlockedNoPassword (1).
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum UnlockState
    {
        UnknownState,
        UnlockedNoPassword,
        Unlocked,
        LockedAndPasswordSet,
        SmLocked,
        ProcessFailed,
        Locked = LockedAndPasswordSet,
        PIN_OK_Default = UnlockedNoPassword,
    }
}

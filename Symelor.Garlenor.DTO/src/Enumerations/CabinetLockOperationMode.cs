namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Not the same type as the byte-backed CabinetlockOperationMode.
    /// </summary>
    public enum CabinetLockOperationMode : int
    {
        /// <summary>Similar to LockerLock</summary>
        AccessControl = 0,
        /// <summary>A timelock (mechanical or electronic) is mounted on the cabinet lock. The cabinet (bolt) is open and the ajar switch is open.</summary>
        FreeSelectionWithAccessControl = 1,
        Single_Lock = AccessControl,
        Multi_Lock = FreeSelectionWithAccessControl,
    }
}

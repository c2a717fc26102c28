namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Defines the PIN protection status.
    /// </summary>
    public enum PinProtectionStatus
    {
        /// <summary>
        /// No PIN is needed for connection to programming adapter.
        /// </summary>
        NotPinProtected,

        /// <summary>
        /// A PIN is needed but not entered yet.
        /// </summary>
        PinProtectedLocked,

        /// <summary>
        /// PIN has been entered correctly and no more PIN entering is needed.
        /// </summary>
        PinProtectedUnlocked
    }
}

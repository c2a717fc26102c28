namespace Symelor.Shared.Drivers
{
    /// <summary>
    /// Lifecycle of a driver, reported through DeviceDriverStateChanged.
    /// </summary>
    public enum DeviceDriverState
    {
        Opening,
        Open,
        Closing,
        Closed,

        /// <summary>
        /// States that upper parts test for; no driver here reports them.
        /// </summary>
        Connected,
        Failed,
        Erroneous,

        /// <summary>
        /// Other names of Open and Opening, as callers use them: a device being opened is detected.
        /// </summary>
        Opened = Open,
        Detected = Opening
    }
}

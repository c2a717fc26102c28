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
        Detected,
        Connected,
        Failed,
        Erroneous,

        /// <summary>
        /// Other name of Open, as callers use it.
        /// </summary>
        Opened = Open
    }
}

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
        Closed
    }
}

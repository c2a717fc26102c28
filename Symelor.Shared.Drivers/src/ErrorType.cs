/*
 * Names three error kinds: failed data sending, a closed driver, and other.
 */
namespace Symelor.Shared.Drivers
{
    public enum ErrorType
    {
        DataSendingError,
        DriverClosed,
        Other
    }
}

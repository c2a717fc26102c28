namespace Symelor.Shared.Communication.Connection
{
    /// <summary>
    /// Connection type configuration
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// USB connection will tried to establish. No fallback to another connection type.
        /// </summary>
        Usb,

        /// <summary>
        /// Serial connection will tried to establish. No fallback to another connection type.
        /// </summary>
        Serial,

        /// <summary>
        /// Serial with fallback (after x-tries) behavior. First serial connection will tried to establish. If serial connection fails after x-tries, USB
        /// connection will take over. If USB connection establish properly, a device reset will executed to fall back to serial connection. If serial port
        /// connection will detected the connection will Connected. If serial port cannot detected, the serial connection will newly established as fallback try.
        /// If this also cannot be established, the connection try will be repeated as long as connection would be established.
        /// </summary>
        SerialFallbackFix,

        /// <summary>
        /// Serial connection will tried to establish. If serial connection fails the connection will no longer tried to connect. A serial port must be given.
        /// </summary>
        SerialFix,
    }
}

namespace Symelor.Shared.Communication.Connection
{
    /// <summary>
    /// Operate in automatic or manual connecting connection state.
    /// </summary>
    public enum ConnectionMode
    {
        /// <summary>
        /// If a message will be executed without a connection, its will be automatically connected.
        /// </summary>
        AutoConnect,

        /// <summary>
        /// The connection must be connected manual. If message is sent and  no connection is available, the sending will be failed.
        /// </summary>
        ManualConnect,

        /// <summary>
        /// Other name of ManualConnect, as callers use it: devices are still looked up, but nothing is connected automatically.
        /// </summary>
        Discover = ManualConnect
    }
}

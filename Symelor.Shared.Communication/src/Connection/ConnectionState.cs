using System.Runtime.Serialization;

namespace Symelor.Shared.Communication.Connection
{
    /// <summary>
    /// Serialisable through DataContract, so renaming members would break existing data contracts.
    /// </summary>
    [DataContract]
    public enum ConnectionState
    {
        /// <summary>
        /// Connection is established.
        /// </summary>
        [EnumMember]
        Connected,

        /// <summary>
        /// Connection is lost.
        /// </summary>
        [EnumMember]
        Disconnected,

        /// <summary>
        /// Connection state where the connection is currently connecting.
        /// </summary>
        [EnumMember]
        Connecting,

        /// <summary>
        /// Connection state where the connection is currently disconnecting.
        /// </summary>
        [EnumMember]
        Disconnecting,

        /// <summary>
        /// A device is found, but the connection is not established yet.
        /// </summary>
        [EnumMember]
        Detected,

        /// <summary>
        /// The devices of the connection are gone.
        /// </summary>
        [EnumMember]
        DevicesLost,

        /// <summary>
        /// Other names of the states above, as callers use them.
        /// </summary>
        Closed = Disconnected,
        ConnectionLost = Disconnected,
        CommunicationActive = Connected
    }
}

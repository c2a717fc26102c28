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
        Disconnecting
    }
}

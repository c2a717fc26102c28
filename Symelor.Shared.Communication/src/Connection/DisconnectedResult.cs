/*
 * Reasons a connection was dropped, serializable as a data contract.
 */
using System.Runtime.Serialization;

namespace Symelor.Shared.Communication.Connection
{
    [DataContract]
    public enum DisconnectedResult
    {
        [EnumMember]
        Unspecified,
        [EnumMember]
        WrongFirmwareVersion
    }
}

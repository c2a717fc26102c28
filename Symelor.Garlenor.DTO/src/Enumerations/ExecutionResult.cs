/*
 * Result codes for operations, stored as uint and serialized by data contract. The primary codes 0
 * to 11 are EnumMember members, and each is tagged PD1364Compatible, PD1460Compatible or both.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [Serializable]
    [DataContract]
    public enum ExecutionResult: uint
    {
        [EnumMember] [PD1364Compatible]
        [PD1460Compatible]
        Success = 0,

        [EnumMember] [PD1364Compatible]
        [PD1460Compatible]
        Canceled = 1,

        /// <summary>
        /// NotConnected (2) carries only PD1460Compatible.
        /// </summary>
        [EnumMember] [PD1460Compatible]
        NotConnected = 2,

        [EnumMember] [PD1364Compatible]
        [PD1460Compatible]
        CommunicationError = 3,
        
        [EnumMember] [PD1364Compatible]
        [PD1460Compatible]
        NotImplemented = 4,

        [EnumMember] [PD1460Compatible]
        PermissionDenied = 5,
        
        [EnumMember] [PD1364Compatible]
        [PD1460Compatible]
        SpecificError = 6,
        
        [EnumMember] [PD1364Compatible] 
        [PD1460Compatible]
        Error = 7,
        /// <summary>
        /// The aliases carry no EnumMember and share their target's number, so ToString on 7 may
        /// yield any of Error, CommonFailure, ExecutionFailed, Failed or OtherError; compare
        /// values, not names.
        /// </summary>
        Successful = Success,
        Succeeded = Success,
        Connected = Success,
        Aborted = Canceled,
        ExecutionCanceled = Canceled,
        Unconnected = NotConnected,
        NotPlugged = NotConnected,
        ConnectionLost = CommunicationError,
        AccessDenied = PermissionDenied,
        MemoryError = SpecificError,
        CommonFailure = Error,
        ExecutionFailed = Error,
        Failed = Error,
        OtherError = Error,
        /// <summary>
        /// ExecutionNotPossible (8) is tagged only PD1364Compatible, while 9 to 11 are tagged only
        /// PD1460Compatible.
        /// </summary>
        [EnumMember] [PD1364Compatible]
        ExecutionNotPossible = 8,
        [EnumMember] [PD1460Compatible]
        InvalidParameter = 9,
        [EnumMember] [PD1460Compatible]
        NonFatalError = 10,
        [EnumMember] [PD1460Compatible]
        WarningWithErrorMessage = 11,
    }
}

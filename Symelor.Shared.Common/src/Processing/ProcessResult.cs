/*
 * Data-contract enum of processing results. The alias names after RedundanceStateError share
 * values: Ok, OK, Succeeded, Successfully, Processed and Done equal Success (0), and Failed equals
 * Error (1).
 */
namespace Symelor.Shared.Common.Processing
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum ProcessResult
    {
        [EnumMember]
        Success = 0,

        [EnumMember]
        Error,

        [EnumMember]
        Timeout,

        [EnumMember]
        Undefined,

        [EnumMember]
        Canceled,

        [EnumMember]
        Aborted,

        [EnumMember]
        DeviceError,

        [EnumMember]
        CommunicationError,

        [EnumMember]
        RedundanceStateError,

        // Other names of the results above.
        Ok = Success,
        OK = Success,
        Succeeded = Success,
        Successfully = Success,
        Processed = Success,
        Done = Success,
        Failed = Error
    }
}

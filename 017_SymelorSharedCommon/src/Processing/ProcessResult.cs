namespace Symelor.Shared.Common.Processing
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Serialized outcome of a process; the member names are part of the contract.
    /// </summary>
    [DataContract]
    public enum ProcessResult
    {
        [EnumMember]
        Successful = 0,

        [EnumMember]
        Error,

        [EnumMember]
        Timeout,

        [EnumMember]
        Unknown,

        [EnumMember]
        Cancelled,

        [EnumMember]
        Aborted
    }
}

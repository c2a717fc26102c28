namespace Symelor.Shared.Common.Processing
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Serialized life-cycle stage of a process; member names are part of the contract.
    /// </summary>
    [DataContract]
    public enum ProcessState
    {
        [EnumMember]
        NotStarted = 0,

        [EnumMember]
        Executing = 1,

        [EnumMember]
        Executed,

        [EnumMember]
        Aborting,

        [EnumMember]
        Cancelling
    }
}

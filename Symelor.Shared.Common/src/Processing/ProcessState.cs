/*
 * Data-contract enum of process states: Created is 0, Running is 1, and the rest follow as 2, 3
 * and 4.
 */
namespace Symelor.Shared.Common.Processing
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum ProcessState
    {
        [EnumMember]
        Created = 0,

        [EnumMember]
        Running = 1,

        [EnumMember]
        Finished,

        [EnumMember]
        CancelAndFinishRunning,

        [EnumMember]
        CancelRunning
    }
}

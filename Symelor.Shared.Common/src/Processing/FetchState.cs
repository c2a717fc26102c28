/*
 * Data-contract enum of fetch states for data, with explicit values 0 to 4.
 */
namespace Symelor.Shared.Common.Processing
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum FetchState
    {
        [EnumMember]
        NotLoaded = 0,

        [EnumMember]
        Loading = 1,

        [EnumMember]
        Loaded = 2,

        [EnumMember]
        Invalid = 3,

        [EnumMember]
        NotEqual = 4,
    }
}

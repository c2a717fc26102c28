/*
 * Load state of a key plan with three serialized members. Normal, Undefined and Unknown are
 * aliases of NotLoaded, value 0, and LoadedComplete is an alias of Loaded.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    /// <summary>
    /// Order of values matters for serialization.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum ProgrammerKeyPlanStatus
    {
        [EnumMember]
        NotLoaded,
        [EnumMember]
        CanceledByUser,
        [EnumMember]
        Loaded,
        LoadedComplete = Loaded,
        Normal = NotLoaded,
        Undefined = NotLoaded,
        Unknown = NotLoaded
    }
}

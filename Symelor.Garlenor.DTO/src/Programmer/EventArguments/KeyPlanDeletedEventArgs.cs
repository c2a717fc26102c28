/*
 * Completion arguments for deleting a single key plan; it adds only a specific result.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class KeyPlanDeletedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.DeleteKeyPlanResult SpecificResult { get; set; }
    }
}

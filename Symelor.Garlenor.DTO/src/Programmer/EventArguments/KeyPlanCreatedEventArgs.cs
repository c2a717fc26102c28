/*
 * Completion arguments for creating a key plan, returning the specific result and the created
 * ProgrammerKeyPlan.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class KeyPlanCreatedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.CreateKeyPlanResult SpecificResult { get; set; }

        [DataMember]
        public ProgrammerKeyPlan CreatedKeyPlan { get; set; }
    }
}

/*
 * Completion arguments for deleting all key plans, returning the specific result together with a
 * DefaultKeyPlan object.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class AllKeyPlansDeletedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.DeleteAllKeyPlansResult SpecificResult { get; set; }

        [DataMember]
        public ProgrammerKeyPlan DefaultKeyPlan { get; set; }
    }
}

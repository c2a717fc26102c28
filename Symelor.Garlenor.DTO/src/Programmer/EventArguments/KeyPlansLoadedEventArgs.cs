/*
 * Completion arguments for loading key plans, returning the specific result and the loaded
 * ProgrammerKeyPlan list, the same type that other contexts pass back as KeyPlan.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class KeyPlansLoadedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.LoadKeyPlansResult SpecificResult { get; set; }

        [DataMember]
        public List<ProgrammerKeyPlan> KeyPlans { get; set; }
    }
}

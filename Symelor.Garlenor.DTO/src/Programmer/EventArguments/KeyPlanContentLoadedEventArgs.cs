/*
 * Completion arguments for loading a key plan's content, the counterpart of
 * LoadKeyPlanContentContext: the specific result, the headers of the loaded files and the key plan
 * they came from.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class KeyPlanContentLoadedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.LoadKeyPlanContentResult SpecificResult { get; set; }

        [DataMember]
        public List<ProgrammerFileHeader> LoadedFileHeaders { get; set; }

        [DataMember]
        public ProgrammerKeyPlan ParentKeyPlan { get; set; }
    }
}

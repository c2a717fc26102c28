/*
 * Completion arguments for loading actuator information from several programmer files: the
 * specific result, the headers of the files that were loaded, and the key plan they belong to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ActuatorInfosLoadedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.LoadActuatorInfosResult SpecificResult { get; set; }

        [DataMember]
        public List<ProgrammerFileHeader> LoadedFileHeaders { get; set; }

        [DataMember]
        public ProgrammerKeyPlan ParentKeyPlan { get; set; }
    }
}

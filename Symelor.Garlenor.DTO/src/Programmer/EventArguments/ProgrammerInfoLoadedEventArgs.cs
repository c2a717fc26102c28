/*
 * Completion arguments for reading programmer information, returning the specific result and a
 * ProgrammerInfo object.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ProgrammerInfoLoadedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.LoadProgrammerInfoResult SpecificResult { get; set; }

        [DataMember]
        public ProgrammerInfo Info { get; set; }
    }
}

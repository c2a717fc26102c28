/*
 * Completion arguments for reading programmer settings, returning the specific result and a
 * ProgrammerSettings object, the same type SaveProgrammerSettingsContext sends.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ProgrammerSettingsLoadedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.LoadProgrammerSettingsResult SpecificResult { get; set; }

        [DataMember]
        public ProgrammerSettings Settings { get; set; }
    }
}

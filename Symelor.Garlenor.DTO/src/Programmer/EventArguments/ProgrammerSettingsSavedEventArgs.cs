/*
 * Completion arguments for saving programmer settings; only the specific result is added to the
 * base.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ProgrammerSettingsSavedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.SaveProgrammerSettingsResult SpecificResult { get; set; }
    }
}

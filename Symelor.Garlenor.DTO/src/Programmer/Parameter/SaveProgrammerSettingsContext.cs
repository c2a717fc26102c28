/*
 * Request context carrying a full ProgrammerSettings object to save on the programmer.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class SaveProgrammerSettingsContext : ContextBase
    {
        [DataMember]
        public ProgrammerSettings Settings { get; set; }
    }
}

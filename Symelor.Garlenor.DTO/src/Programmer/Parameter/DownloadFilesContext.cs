/*
 * Request context for a download, listing ActuatorFile objects rather than programmer headers,
 * plus an optional Spc value that is null when not given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Actuator;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class DownloadFilesContext : ContextBase
    {
        [DataMember]
        public List<ActuatorFile> ProgrammerFiles { get; set; }

        [DataMember]
        public uint? Spc { get; set; }
    }
}

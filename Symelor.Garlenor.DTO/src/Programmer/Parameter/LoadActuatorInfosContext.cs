/*
 * Request context listing the programmer file headers whose actuator information should be loaded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class LoadActuatorInfosContext : ContextBase
    {
        [DataMember]
        public List<ProgrammerFileHeader> ProgrammerFiles { get; set; }
    }
}

/*
 * Request context listing the programmer file headers to upload; results come back as UploadInfo
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class UploadFilesContext : ContextBase
    {
        [DataMember]
        public List<ProgrammerFileHeader> ProgrammerFiles { get; set; }
    }
}

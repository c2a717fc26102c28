/*
 * Request context for deleting programmer files: the headers to delete and their parent key plan,
 * the same pair FilesDeletedEventArgs returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class DeleteFilesContext : ContextBase
    {
        [DataMember]
        public List<ProgrammerFileHeader> ProgrammerFiles { get; set; }

        [DataMember]
        public ProgrammerKeyPlan ParentProgrammerKeyPlan { get; set; }
    }
}

/*
 * Completion arguments for deleting programmer files, mirroring DeleteFilesContext: the specific
 * result, the headers of the deleted files and their parent key plan.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class FilesDeletedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.DeleteFilesResult SpecificResult { get; set; }

        [DataMember]
        public List<ProgrammerFileHeader> DeletedProgrammerFiles { get; set; }

        [DataMember]
        public ProgrammerKeyPlan ParentProgrammerKeyPlan { get; set; }
    }
}

/*
 * Completion arguments for a file download; the request sends ActuatorFile objects, while this
 * returns the specific result, the resulting programmer file headers and their parent key plan.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class FilesDownloadedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.DownloadFilesResult SpecificResult { get; set; }

        [DataMember]
        public List<ProgrammerFileHeader> DownloadedProgrammerFiles { get; set; }

        [DataMember]
        public ProgrammerKeyPlan ParentProgrammerKeyPlan { get; set;}
    }
}

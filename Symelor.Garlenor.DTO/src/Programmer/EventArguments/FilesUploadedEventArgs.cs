/*
 * Completion arguments for an upload, returning the specific result and a list of UploadInfo
 * entries, each pairing a requested file header with what was read back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class FilesUploadedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.UploadFilesResult SpecificResult { get; set; }

        [DataMember]
        public List<Parameter.UploadInfo> UploadedFiles { get; set; }
    }
}

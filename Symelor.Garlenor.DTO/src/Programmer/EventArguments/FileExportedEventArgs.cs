/*
 * Completion arguments for exporting a programmer file, giving the specific result and the header
 * of the exported file, which also carries the PD1460Compatible marker.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class FileExportedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.ExportFileResult SpecificResult { get; set; }

        [DataMember]
        [PD1460Compatible]
        public ProgrammerFileHeader FileHeader { get; set; }
    }
}

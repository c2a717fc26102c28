/*
 * Completion arguments for importing a file into the programmer, giving the specific result and
 * the imported file's header.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class FileImportedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.ImportFileResult SpecificResult { get; set; }

        [DataMember]
        public ProgrammerFileHeader FileHeader { get; set; }
    }
}

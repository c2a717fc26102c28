/*
 * Progress arguments for a multi-file transfer, adding the current file's name and header plus its
 * position, NumberOfCurrentFile out of NumberOfTotalFiles, to the base percentage.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class FileTransferingEventArgs : ExecutingEventArgs
    {
        [DataMember]
        public string TransferingFileName { get; set; }

        [DataMember]
        public ProgrammerFileHeader TransferingFile { get; set; }

        [DataMember]
        public int NumberOfTotalFiles { get; set; }

        [DataMember]
        public int NumberOfCurrentFile { get; set; }
    }
}

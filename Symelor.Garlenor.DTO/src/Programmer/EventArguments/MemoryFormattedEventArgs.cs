/*
 * Completion arguments for formatting the programmer's memory, adding only the specific result.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class MemoryFormattedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.FormatMemoryResult SpecificResult { get; set; }
    }
}

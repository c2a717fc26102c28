/*
 * Completion arguments for setting the PIN, with its outcome expressed as a PinProtectionResult.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class SetPinEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.PinProtectionResult SpecificResult { get; set; }
    }
}

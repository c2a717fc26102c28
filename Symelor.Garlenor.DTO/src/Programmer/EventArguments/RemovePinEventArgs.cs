/*
 * Completion arguments for removing the PIN, sharing PinProtectionResult with the other PIN
 * events.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class RemovePinEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.PinProtectionResult SpecificResult { get; set; }
    }
}

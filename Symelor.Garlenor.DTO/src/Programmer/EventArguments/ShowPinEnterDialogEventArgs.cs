/*
 * Completion arguments for a PIN-entry dialog request, adding a PinProtectionResult and the
 * programmer's current PIN protection status.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ShowPinEnterDialogEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.PinProtectionResult SpecificResult { get; set; }

        [DataMember]
        public ProgrammerPinProtectionStatus ProgrammerPinProtectionState { get; set; }
    }
}

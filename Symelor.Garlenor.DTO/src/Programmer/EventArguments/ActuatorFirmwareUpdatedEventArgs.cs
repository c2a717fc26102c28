/*
 * Completion arguments for an actuator firmware update, adding only its SpecificResult, which
 * ExecutedEventArgsHelper.SetGeneralResult can fill by name.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ActuatorFirmwareUpdatedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.UpdateActuatorFirmwareResult SpecificResult { get; set; }
    }
}

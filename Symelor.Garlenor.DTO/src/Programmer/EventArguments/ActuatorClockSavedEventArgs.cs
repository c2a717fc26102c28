/*
 * Completion arguments for saving an actuator clock: a specific result, plus a daylight-saving
 * flag that has no DataMember and so is left out of the data contract.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ActuatorClockSavedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.SaveActuatorClockResult SpecificResult { get; set; }

        public bool HasDaylightSavingTimeAdjusted { get; set; }
    }
}

/*
 * Completion arguments for loading one actuator's information, carrying the specific result and
 * the loaded ActuatorInfo record.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ActuatorInfoLoadedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.LoadActuatorInfoResult SpecificResult { get; set; }

        [DataMember]
        public ActuatorInfo Info { get; set; }
    }
}

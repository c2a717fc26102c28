/*
 * Request context for a firmware update: the version string and an ActuatorLine value selecting
 * the actuator line.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
    [Serializable]
    [DataContract]
    public class UpdateActuatorFirmwareContext : ContextBase
    {
        [DataMember]
        public string FirmwareVersion { get; set; }

        [DataMember]
        public ActuatorLine Line { get; set; }
    }
}

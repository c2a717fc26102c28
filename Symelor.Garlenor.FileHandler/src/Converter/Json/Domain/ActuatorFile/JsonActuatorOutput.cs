/*
 * Holds one actuator output's state for the JSON form; unset fields keep their defaults of 0 and
 * false.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonActuatorOutput
    {
        public int outputNumber { get; set; }
        public bool isActive { get; set; }
        public byte timeProfileIndex { get; set; }
        public bool isOfficeIndividualActive { get; set; }
    }
}

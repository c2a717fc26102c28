/*
 * Holds an actuator file's battery settings as public fields; the trigger type and flags stay
 * plain strings, and the trigger time is nullable so it can be empty.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonBatteryConfiguration
    {
        public string lastBatteryTriggerType;
        public DateTime? lastBatteryTriggerTime;
        public string batteryConfigurationFlags;
        public byte timeCompensationDuration;
        public byte timeCompensationFactor;
        public sbyte temperatureCompensationLimit;
        public byte numberOfSamples;
        public byte samplingInterval;
    }
}

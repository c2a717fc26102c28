/*
 * Miscellaneous actuator settings in the JSON form; the LED, buzzer and hack mode switches are
 * strings, not booleans.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonMiscSettings
    {
        public TimeSpan? boltOpenDuration { get; set; }
        public string ledEnabled { get; set; }
        public string buzzerEnabled { get; set; }

        public string hackModeEnabled { get; set; }

        public bool mutationSignalisationEnabled { get; set; }
    }
}

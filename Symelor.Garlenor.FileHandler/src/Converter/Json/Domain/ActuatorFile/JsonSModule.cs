/*
 * Mode, action and two optional delays in the JSON form; unset delays stay null.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonSModule
    {
        public string mode { get; set; }
        public string action { get; set; }

        public TimeSpan? delay { get; set; }

        public TimeSpan? activationDelay { get; set; }
    }
}

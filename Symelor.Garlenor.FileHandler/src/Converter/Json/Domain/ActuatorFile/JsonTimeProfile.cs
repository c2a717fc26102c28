/*
 * An indexed, versioned time profile made of time windows, for the JSON form.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonTimeProfile
    {
        public byte index { get; set; }
        public string version { get; set; }
        public List<JsonTimeWindow> timeWindows { get; set; }
    }
}

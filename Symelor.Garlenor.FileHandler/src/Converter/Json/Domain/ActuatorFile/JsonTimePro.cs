/*
 * Time pro settings in the JSON form, with text-valued modes, an optional deactivation time and a
 * list of time windows.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonTimePro
    {
        public string function { get; set; }
        public string activation { get; set; }

        public ushort? deactivationTime { get; set; }

        public string officeSettings { get; set; }

        public string timeWindowsVersion { get; set; }
        public List<JsonTimeWindow> timeWindows { get; set; }
    }
}

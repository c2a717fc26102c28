/*
 * Cabinet lock settings in the JSON form; lockerNumber is nullable, modes are held as strings, and
 * maintenance media form a nested list.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonCabinetLock
    {
        public uint? lockerNumber { get; set; }
        public string operationMode { get; set; }
        public string lockBehaviour { get; set; }
        public List<JsonMaintenanceMedia> maintenanceMedias { get; set; }
        public string settings { get; set; }
    }
}

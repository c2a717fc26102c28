/*
 * One maintenance medium of a cabinet lock in the JSON form: a UID and its type, both as strings.
 */
using Symelor.Garlenor.DTO;
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonMaintenanceMedia
    {
        public string uid { get; set; }

        public string uidType { get; set; }
    }
}

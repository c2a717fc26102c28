/*
 * ZigBee settings in the JSON form, holding only the installation code as a string.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonZigBee
    {
        public string installationCode { get; set; }
    }
}

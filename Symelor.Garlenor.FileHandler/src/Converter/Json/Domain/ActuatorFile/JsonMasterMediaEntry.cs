/*
 * A master medium UID with its byte index, for the JSON form.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonMasterMediaEntry
    {
        public string uid { get; set; }
        public byte index { get; set; }
    }
}

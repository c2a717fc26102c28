/*
 * Whitelist entry covering several outputs in the JSON form, where each item in Outputs carries
 * its own time profile and flags.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonWhitelistEntryMultiOutput
    {
        public List<JsonActuatorOutput> Outputs { get; set; }
        public string uid { get; set; }
        public byte? masterMediaIndex { get; set; }
        public string uidType { get; set; }
    }
}

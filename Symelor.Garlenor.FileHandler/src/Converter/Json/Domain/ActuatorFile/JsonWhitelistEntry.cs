/*
 * One whitelist entry in the JSON form: a UID with its type, a time profile, an optional master
 * medium index and two flags.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonWhitelistEntry
    {
        public string uid { get; set; }

        public byte timeProfileIndex { get; set; }

        public byte? masterMediaIndex { get; set; }

        public string uidType { get; set; }

        public bool isOfficeIndividualActive { get; set; }

        public bool isEnhancedAuthorizationActive { get; set; }
    }
}

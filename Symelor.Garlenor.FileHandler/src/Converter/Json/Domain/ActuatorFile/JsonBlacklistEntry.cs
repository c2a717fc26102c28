/*
 * Blacklist entry in the JSON form; expires is nullable, so an entry without expiry is stored as
 * null.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonBlacklistEntry
    {
        public string uid { get; set; }
        public string uidType { get; set; }
        public DateTime? expires { get; set; }
    }
}

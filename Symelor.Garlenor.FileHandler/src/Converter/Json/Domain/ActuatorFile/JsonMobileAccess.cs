/*
 * Mobile access settings in the JSON form, with technology and authentication choices held as
 * strings.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonMobileAccess
    {
        public string peripheralId { get; set; }
        public byte projectIdIndex { get; set; }
        public string activatedCommunicationTechnology { get; set; }
        public string accessAuthentication { get; set; }
    }
}

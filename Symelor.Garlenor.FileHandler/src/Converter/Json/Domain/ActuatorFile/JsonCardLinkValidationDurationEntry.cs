/*
 * One indexed validation duration of a card link in the JSON form.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonCardLinkValidationDurationEntry
    {
        public ushort index { get; set; }
        public TimeSpan duration { get; set; }
    }
}

/*
 * Lists card link updates for an actuator file, each entry pairing a uid and its type with update
 * bytes and a hash, plus a page count.
 */
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonCardLinkUpdateEntry
    {
        public string uid { get; set; }
        public string uidType { get; set; }
        /// <summary>
        /// Json.NET writes a byte[] as one base64 string, not as an array of numbers.
        /// </summary>
        public byte[] cardLinkUpdateDataArray { get; set; }
        public uint hash { get; set; }
    }

    internal class JsonCardLinkUpdate
    {
        public List<JsonCardLinkUpdateEntry> cardLinkUpdateEntries { get; set; }
        public byte numberOfPages { get; set; }
    }
}

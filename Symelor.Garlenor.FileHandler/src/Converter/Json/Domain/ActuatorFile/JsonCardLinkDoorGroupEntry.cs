/*
 * One door group of a card link in the JSON form, pairing a group index with a time profile index.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonCardLinkDoorGroupEntry
    {
        public ushort index { get; set; }
        public byte timeProfileIndex { get; set; }
    }
}

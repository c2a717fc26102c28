/*
 * Site, door, unlock time and door group numbers in the JSON form; the unset numbers default to 0.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonOss
    {
        public ushort siteId { get; set; }
        public ushort doorNumber { get; set; }
        public ushort defaultUnlockTime { get; set; }
        public ushort extendedUnlockTime { get; set; }
        public List<ushort> doorGroups { get; set; }
    }
}

/*
 * MIFARE search settings in the JSON form, nested as configuration, then search groups, then
 * search entries.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonMifareConfiguration
    {
        public JsonMifareSearchGroup[] searchGroups { get; set; }
    }

    /// <summary>
    /// Each entry carries both DESFire and Classic identifiers; the non-nullable numbers default to
    /// 0 when unset.
    /// </summary>
    internal class JsonMifareSearchEntry
    {
        public ushort applicationIndex { get; set; }

        public uint desFireApplicationId { get; set; }

        public byte desFireFileId { get; set; }

        public ushort classicApplicationId { get; set; }

        public string classicMadLessBitField { get; set; }
    }

    /// <summary>
    /// A group holds its entries together with the key and the site key priority, both as strings.
    /// </summary>
    internal class JsonMifareSearchGroup
    {
        public JsonMifareSearchEntry[] searchEntries { get; set; }

        public string usedKey { get; set; }

        public string siteKeyPriority { get; set; }
    }
}

/*
 * Describes the root of an actuator file for Json.NET by extending JsonFile with each settings
 * section as a nested object, list or array. Every member has an explicit JsonProperty Order from
 * 3 to 25, so these numbers fix the written sequence, placing the sections after any members with
 * lower Order values. No PropertyName is given, so each JSON key is the C# property name exactly
 * as spelled, and renaming a property changes the file format.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonActuator : JsonFile
    {
        /// <summary>
        /// A section left null is still written as null unless the serializer settings skip null
        /// values.
        /// </summary>
        [JsonProperty(Order = 3)]
        public JsonGeneralSettings generalSettings { get; set; }

        [JsonProperty(Order = 4)]
        public JsonMiscSettings miscSettings { get; set; }

        [JsonProperty(Order = 5)]
        public List<JsonWhitelistEntry> whitelist { get; set; }

        [JsonProperty(Order = 6)]
        public List<JsonMasterMediaEntry> masterMedias { get; set; }

        [JsonProperty(Order = 7)]
        public List<JsonBlacklistEntry> blacklist { get; set; }

        [JsonProperty(Order = 8)]
        public JsonTimeInfo timeInfo { get; set; }

        [JsonProperty(Order = 9)]
        public JsonSModule sModule { get; set; }

        [JsonProperty(Order = 10)]
        public JsonCardLink cardLink { get; set; }

        [JsonProperty(Order = 11)]
        public JsonLegicAdvantConfiguration legicAdvantConfiguration { get; set; }

        [JsonProperty(Order = 12)]
        public JsonMifareConfiguration mifareConfiguration { get; set; }

        [JsonProperty(Order = 13)]
        public JsonZigBee zigBee { get; set; }

        [JsonProperty(Order = 14)]
        public JsonOss oss { get; set; }

        [JsonProperty(Order = 15)]
        public JsonCabinetLock cabinetLock { get; set; }

        [JsonProperty(Order = 16)]
        public JsonMobileAccess mobileAccess { get; set; }

        [JsonProperty(Order = 17)]
        public JsonBluetoothConfiguration bluetoothConfiguration { get; set; }

        [JsonProperty(Order = 18)]
        public List<JsonWhitelistEntryMultiOutput> whitelistMultiOutput { get; set; }

        [JsonProperty(Order = 19)]
        public List<JsonOutputConfiguration> outputConfigurations { get; set; }

        [JsonProperty(Order = 20)]
        public List<JsonTimeProfile> timeProTimeProfiles { get; set; }

        /// <summary>
        /// This is the only section typed as an array rather than a List; both serialize as JSON
        /// arrays, so the difference matters only to code that builds or reads this object.
        /// </summary>
        [JsonProperty(Order = 21)]
        public JsonHolidaySpecialdaysBlock[] holidaySpecialdaysBlocks { get; set; }

        [JsonProperty(Order = 22)]
        public JsonAccessOnCard accessOnCard { get; set; }

        [JsonProperty(Order = 23)]
        public JsonBatteryConfiguration batteryConfiguration { get; set; }

        [JsonProperty(Order = 24)]
        public JsonCardLinkUpdate cardLinkUpdate { get; set; }

        [JsonProperty(Order = 25)]
        public JsonAppleWallet appleWallet { get; set; }
    }
}

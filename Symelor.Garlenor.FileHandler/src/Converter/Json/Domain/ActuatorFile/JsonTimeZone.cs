/*
 * Time zone settings in the JSON form, holding both rule-based and fixed daylight saving values;
 * the id and fixed dates are nullable, and utcOffset is not.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonTimeZone
    {
        public string daylightSavingTimeType { get; set; }
        public int? timeZoneId { get; set; }

        public short utcOffset { get; set; }
        public JsonDaylightSavingTimeRule startDaylightSavingTimeRule { get; set; }
        public JsonDaylightSavingTimeRule endDaylightSavingTimeRule { get; set; }

        public DateTime? startDaylightTimeFixed { get; set; }
        public DateTime? endDaylightTimeFixed { get; set; }
    }
}

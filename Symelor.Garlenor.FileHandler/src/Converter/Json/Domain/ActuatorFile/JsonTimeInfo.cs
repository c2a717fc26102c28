/*
 * Groups the time data of the JSON form: time profiles, three lists of holiday ranges, the time
 * pro settings and the time zone.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonTimeInfo
    {
        public List<JsonTimeProfile> timeProfiles { get; set; }
        public List<JsonDateTimeRange> holidays { get; set; }

        public List<JsonDateTimeRange> publicHolidaysA { get; set; }

        public List<JsonDateTimeRange> publicHolidaysB { get; set; }
        public JsonTimePro timePro { get; set; }
        public JsonTimeZone timeZone { get; set; }
    }
}

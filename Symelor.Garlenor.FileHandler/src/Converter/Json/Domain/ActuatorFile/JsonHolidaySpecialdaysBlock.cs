/*
 * Groups three lists of date ranges, holidays and public holidays A and B, which an actuator file
 * holds as an array of such blocks.
 */
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonHolidaySpecialdaysBlock
    {

        public List<JsonDateTimeRange> holidays { get; set; }
        public List<JsonDateTimeRange> publicHolidaysA { get; set; }
        public List<JsonDateTimeRange> publicHolidaysB { get; set; }
    }
}

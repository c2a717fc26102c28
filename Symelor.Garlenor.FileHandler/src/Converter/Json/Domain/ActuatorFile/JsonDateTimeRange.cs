/*
 * A start and end date-time pair, used for the holiday lists in JsonTimeInfo.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonDateTimeRange
    {
        public DateTime start { get; set; }
        public DateTime end { get; set; }
    }
}

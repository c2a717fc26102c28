/*
 * One time window in the JSON form; the times, weekdays and day types are all strings, so no
 * parsing happens in this type.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonTimeWindow
    {
        public byte index { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string weekdays { get; set; }
        public string dayTypes { get; set; }

        public bool isPinRequired { get; set; }
    }
}

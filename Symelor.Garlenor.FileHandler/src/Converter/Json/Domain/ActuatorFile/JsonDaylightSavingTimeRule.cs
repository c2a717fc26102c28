/*
 * A daylight saving switch rule given as month, week and hour numbers, with the weekday held as
 * text.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonDaylightSavingTimeRule
    {
        public int month { get; set; }

        public int week { get; set; }

        public int hour { get; set; }

        public string dayOfWeek { get; set; }
    }
}

/*
 * Time-related configuration of one output in the JSON form; unlike most types here, its property
 * names are PascalCase.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonOutputConfiguration
    {
        public int OutputNumber { get; set; }
        public string TimeProFunction { get; set; }
        public string TimeProActivation { get; set; }
        public byte TimeProTimeProfileIndex { get; set; }
        public byte HolidaySpecialDayBlockIndex { get; set; }
    }
}

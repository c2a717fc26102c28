/*
 * Card link settings in the JSON form, tying an administration area index and an actuator index to
 * validation rules and door groups.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonCardLink
    {
        public ushort administrationAreaIndex { get; set; }
        public ushort actuatorIndex { get; set; }

        public string validationMode { get; set; }
        public ushort validationEndHour { get; set; }
        public ushort actuatorValidationDurationIndex { get; set; }
        public List<JsonCardLinkValidationDurationEntry> validationDurations { get; set; }
        public ushort traceBackFullThresholdPercent { get; set; }

        public bool isValidationTerminalEnabled { get; set; }
        /// <summary>
        /// This is the only nullable value in the type, so an absent lag can be told apart from
        /// zero; the ushort fields above default to 0 when unset.
        /// </summary>
        public TimeSpan? validationTerminalLag { get; set; }

        public List<JsonCardLinkDoorGroupEntry> doorGroups { get; set; }
    }
}

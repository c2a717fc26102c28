/*
 * LEGIC advant reader settings in the JSON form: an array of stamp configurations plus priority
 * and field-detection values.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonLegicAdvantConfiguration
    {
        public JsonLegicAdvantStampConfiguration[] stampConfigurations { get; set; }

        public string stampPriority { get; set; }

        /// <summary>
        /// The numeric settings are nullable, so an absent value stays null rather than 0.
        /// </summary>
        public byte? objectInFieldSensitivity { get; set; }

        public ushort? objectInFieldPulseInterval { get; set; }

        public string activatedTechnologies { get; set; }

        public string[] technologyPriority { get; set; }

        public byte? dynamicObjectInFieldWaitingPeriod { get; set; }
    }
}

/*
 * Carries an Smodule mode with an optional action and two optional delays, and renders them as
 * aligned text lines through InfoBuilder. All four properties are DataMember entries for
 * data-contract serialization, but ActivationDelay carries only the PD1460 marker.
 */
using System;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    [Serializable]
    [PD1364Compatible]
    [PD1460Compatible]
    [global::System.Runtime.Serialization.DataContract]
    public class ActuatorSModule : IStringBuilderAppendable
    {
        [PD1364Compatible]
        [PD1460Compatible]
        [global::System.Runtime.Serialization.DataMember]
        public SmoduleMode Mode { get; set; }

        [PD1364Compatible]
        [PD1460Compatible]
        [global::System.Runtime.Serialization.DataMember]
        public SmoduleAction? Action { get; set; }

        [PD1364Compatible]
        [PD1460Compatible]
        [global::System.Runtime.Serialization.DataMember]
        public TimeSpan? Delay { get; set; }

        [PD1460Compatible]
        [global::System.Runtime.Serialization.DataMember]
        public TimeSpan? ActivationDelay { get; set; }

        /// <summary>
        /// A new instance starts in mode Off, and its action and both delays stay null.
        /// </summary>
        public ActuatorSModule()
        {
            Mode = SmoduleMode.Off;
        }

        public StringBuilder Append(StringBuilder text)
        {
            InfoBuilder.AddInfoLine(text, "Mode           : {0}", Mode);
            InfoBuilder.AddInfoLine(text, "Action         : {0}", Action);
            // Delay is shown with its whole seconds, so 00:01:30 prints as "00:01:30 (90
            // [seconds])"; a null delay passes null as the value.
            InfoBuilder.AddInfoLine(
                text,
                "Delay          : {0}",
                Delay.HasValue ? string.Format("{0} ({1:N0} [seconds])", Delay, Delay.Value.TotalSeconds) : null);
            // ActivationDelay is shown in units of 100 ms: 2.5 seconds is 2500 ms / 100 = 25,
            // printed as "00:00:02.5000000 (25 [100ms])".
            InfoBuilder.AddInfoLine(
                text,
                "ActivationDelay: {0}",
                ActivationDelay.HasValue ? string.Format("{0} ({1:N0} [100ms])", ActivationDelay, ActivationDelay.Value.TotalMilliseconds / 100) : null);
            return text;
        }
    }
}

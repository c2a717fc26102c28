using System;
using System.Collections.Generic;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Represents the combination of operation times and office settings for the (new) TimePro behavior.
    /// </summary>
    [PD1364Compatible, PD1460Compatible, Serializable]
    public class ActuatorTimePro : IStringBuilderAppendable
    {
        private TimeProFunction _Function;

        private TimeProOfficeSettings _OfficeSettings;

        private TimeProActivation? _Activation;

        private ushort? _DeactivationTime;

        private SystemVersion _TimeWindowsVersion;

        private List<ActuatorTimeWindow> _TimeWindows;

        /// <summary>
        /// Specifies whether TimePro or OfficeMode setting is used.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        public TimeProFunction Function
        {
            get
            {
                return _Function;
            }
            set
            {
                _Function = value;
                
            }
        }

        /// <summary>
        /// Specifies how the switching between office and normal opening times is performed.
        /// </summary>
        [PD1460Compatible]
        public TimeProOfficeSettings OfficeSettings
        {
            get
            {
                return _OfficeSettings;
            }
            set
            {
                _OfficeSettings = value;
                
            }
        }

        /// <summary>
        /// Controls the behaviour of the temporal deactivation.
        /// </summary>
        [PD1460Compatible]
        public TimeProActivation? Activation
        {
            get
            {
                return _Activation;
            }
            set
            {
                _Activation = value;
                
            }
        }

        /// <summary>
        /// Defines the delay in minutes until temporal deactivation is initiated.
        /// </summary>
        [PD1460Compatible]
        public ushort? DeactivationTime
        {
            get
            {
                return _DeactivationTime;
            }
            set
            {
                _DeactivationTime = value;
                
            }
        }

        /// <summary>
        /// Version of the operation times.
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        public SystemVersion TimeWindowsVersion
        {
            get
            {
                return _TimeWindowsVersion;
            }
            set
            {
                _TimeWindowsVersion = value;
                
            }
        }

        /// <summary>
        /// Describes the actual content in the B1 and B2 regions.
        /// </summary>
        /// <remarks>
        /// Max. 3 items allowed. Empty list is allowed (e.g. for reset operation).
        /// </remarks>
        [PD1364Compatible, PD1460Compatible]
        public List<ActuatorTimeWindow> TimeWindows
        {
            get
            {
                return _TimeWindows;
            }
            set
            {
                _TimeWindows = value;
                
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActuatorTimePro"/> class.
        /// </summary>
        public ActuatorTimePro()
        {
            // The constructor makes Standard the default function and starts with an empty,
            // non-null window list, so Append can enumerate TimeWindows without a null check on
            // the list itself.
            Function = TimeProFunction.Standard;
            TimeWindows = new List<ActuatorTimeWindow>();
        }

        /// <summary>
        /// Appends text representing the TimePro functions and operation times to the specified <see cref="StringBuilder"/>.
        /// </summary>
        /// <param name="text">The string builder to append to.</param>
        /// <returns>The given string builder.</returns>
        public StringBuilder Append(StringBuilder text)
        {
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "Function          : " + Function.ToString());
            // Activation is nullable; a missing value is printed as "[None]" instead of an empty
            // string so the line stays readable.
            var activation = Activation == null ? "[None]" : Activation.ToString();
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "Activation        : " + activation);
            // OfficeSettings is printed unconditionally, so a null value here would throw, unlike
            // the nullable fields around it.
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "OfficeSettings    : " + OfficeSettings.ToString());
            // DeactivationTime is given in minutes; a value of 30 prints as "30 minutes", and null
            // prints as "[None]".
            var deactivationTime = DeactivationTime == null ? "[None]" : DeactivationTime.ToString() + " minutes";
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "Deactivation time : " + deactivationTime);
            // TimeWindowsVersion is never set by the constructor, so a null version throws here
            // when Append is called on a new instance.
            InfoBuilder.AddInfoLine(text, InfoBuilder.InfoTextIndent1 + "Version           : " + TimeWindowsVersion.ToString());

            // Null entries in the list are skipped, but a null TimeWindows list itself makes this
            // loop throw.
            foreach (var timeWindow in TimeWindows)
            {
                if (timeWindow != null)
                {
                    // Each window is labelled with its own Index, not with its position in the
                    // list, so gaps or duplicate indexes show up as they are stored.
                    timeWindow.Append(text, timeWindow.Index);
                }
            }

            return text;
        }
    }
}

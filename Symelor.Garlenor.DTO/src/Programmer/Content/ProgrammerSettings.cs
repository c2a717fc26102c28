using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Timing;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    /// <summary>
    /// Handles programmer settings.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProgrammerSettings
    {
        private string _ProgrammerName;

        /// <summary>
        /// Gets/Sets the name of the programmer.
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public string ProgrammerName
        {
            get { return _ProgrammerName; }
            set { _ProgrammerName = value; }
        }

        /// <summary>
        /// Nullable settings use null to mean the value is not set, or not supported by the
        /// connected device family.
        /// </summary>
        private DisplayContrast? _DisplayContrast;
        /// <summary>
        /// Gets/Sets the display contrast of the programmer.
        /// PD1460
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public DisplayContrast? DisplayContrast
        {
            get { return _DisplayContrast; }
            set { _DisplayContrast = value; }
        }

        /// <summary>
        /// Given in seconds. Null means the timeout is left unspecified rather than set to zero.
        /// </summary>
        private uint? _PowerOffTimeout;

        /// <summary>
        /// Gets/Sets the power off timeout of the programmer in seconds.
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public uint? PowerOffTimeout
        {
            get { return _PowerOffTimeout; }
            set { _PowerOffTimeout = value; }
        }

        private TimeZoneData _TimeZone;

        /// <summary>
        /// Gets/Sets the timezone of the programmer.
        /// PD1364, PD1460
        /// </summary>
        [PD1364Compatible, PD1460Compatible]
        [DataMember]
        public TimeZoneData TimeZone
        {
            get { return _TimeZone; }
            set { _TimeZone = value; }
        }

        /// <summary>
        /// Given in seconds and filled only for PD1364. PD1460 uses DisplayBacklight instead.
        /// </summary>
        private uint? _BacklightOffTimeout;

        /// <summary>
        /// Gets/Sets the backlight off timeout of the programmer in seconds.
        /// PD1364
        /// </summary>
        [PD1364Compatible]
        [DataMember]
        public uint? BacklightOffTimeout
        {
            get { return _BacklightOffTimeout; }
            set { _BacklightOffTimeout = value; }
        }

        private DisplayBacklight? _DisplayBacklight;
        /// <summary>
        /// Gets/Sets the display backlight setting of the programmer.
        /// PD1460
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public DisplayBacklight? DisplayBacklight
        {
            get { return _DisplayBacklight; }
            set { _DisplayBacklight = value; }
        }

        private bool? _KeyClick;
        /// <summary>
        /// Gets/Sets the key click setting of the programmer.
        /// PD1460
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public bool? KeyClick
        {
            get { return _KeyClick; }
            set { _KeyClick = value; }
        }

        private Volume? _Volume;
        /// <summary>
        /// Gets/Sets the volume setting of the programmer.
        /// PD1460
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public Volume? Volume
        {
            get { return _Volume; }
            set { _Volume = value; }
        }
    }
}

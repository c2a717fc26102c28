using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// L030.R001 Legic Advant Settings
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    [DataContract]
    public class ActuatorLegicAdvantSettings
    {
        /// <summary>
        /// Contactless ObjectInField sensitivity pulses.
        /// </summary>
        /// <value>
        /// Reading a value of 'Null' indices that the locking device does not support this feature.
        /// <para>This value has been deprecated on LT-200, LT-300 and LT-400 with Reader Hardware-Type-Code
        /// 0042(ArticleNumber 405MK107IN), as it is replaced by <see cref="DynamicObjectInFieldWaitingPeriod"/></para>
        /// </value>
        [PD1460Compatible]
        [DataMember]
        public byte? ObjectInFieldSensitivity
        {
            // Null here means the device lacks the feature, so null must not be replaced with zero
            // on a round trip.
            get { return _ObjectInFieldSensitivity; }
            set { _ObjectInFieldSensitivity = value; }
        }
        private byte? _ObjectInFieldSensitivity;

        /// <summary>
        /// pulse interval for contactless ObjectInField
        /// </summary>
        /// <value>
        /// Reading a value of 'Null' indices that the locking device does not support this feature.
        /// <para>This value has been deprecated on LT-200, LT-300 and LT-400 with Reader Hardware-Type-Code
        /// 0042(ArticleNumber 405MK107IN), as it is replaced by <see cref="DynamicObjectInFieldWaitingPeriod"/></para>
        /// </value>
        [PD1460Compatible]
        [DataMember]
        public ushort? ObjectInFieldPulseInterval
        {
            // Null means the feature is unsupported, unlike zero, which is a real interval value.
            get { return _ObjectInFieldPulseInterval; }
            set { _ObjectInFieldPulseInterval = value; }
        }
        private ushort? _ObjectInFieldPulseInterval;

        /// <summary>
        /// pulse interval for contactless ObjectInField
        /// </summary>
        /// <value>
        /// Reading a value of 'Null' indices that the locking device does not support this feature.
        /// <para>This value has been introduced on LT-200, LT-300 and LT-400 with Reader Hardware-Type-Code
        /// 0042(ArticleNumber 405MK107IN) and deprecates the values <see cref="ObjectInFieldSensitivity"/> 
        /// and <see cref="ObjectInFieldPulseInterval"/>.</para>
        /// </value>
        [PD1460Compatible]
        [DataMember]
        public byte? DynamicObjectInFieldWaitingPeriod
        {
            // Newer readers fill this in place of the two older values above, so a device can
            // report either set.
            get { return _DynamicObjectInFieldWaitingPeriod; }
            set { _DynamicObjectInFieldWaitingPeriod = value; }
        }
        private byte? _DynamicObjectInFieldWaitingPeriod;

        /// <summary>
        /// Activated Evaluation Technologies
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public WirelessTechnology ActivatedTechnologies
        {
            // A flags-style technology set; the device reads only the technologies enabled here.
            get { return _ActivatedTechnologies; }
            set { _ActivatedTechnologies = value; }
        }
        private WirelessTechnology _ActivatedTechnologies;

        /// <summary>
        /// Priority of the different MIFARE key setups.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public WirelessTechnologyPriority[] TechnologyPriority
        {
            // Order in this array is the search priority, so sorting or deduplicating it changes
            // device behaviour.
            get { return _TechnologyPriority; }
            set { _TechnologyPriority = value; }
        }
        private WirelessTechnologyPriority[] _TechnologyPriority;
    }
}

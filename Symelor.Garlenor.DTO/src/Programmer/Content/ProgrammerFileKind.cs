/*
 * Serializable flag enum selecting programmer file kinds, where ActuatorConfiguration, TraceBack
 * and Feedback take bits 1, 2 and 4 and All (7) is their union.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    [Serializable]
    [Flags]
    [DataContract]
    public enum ProgrammerFileKind
    {
        [EnumMember]
        Unknown = 0X00,
        [EnumMember]
        ActuatorConfiguration = 0X01,
        [EnumMember]
        TraceBack = 0X02,
        [EnumMember]
        Feedback = 0X04,
        [EnumMember]
        All = 0X07,
        /// <summary>
        /// The aliases below carry no EnumMember and each shares its target's value, so only
        /// Unknown, the three bits and All are data-contract members.
        /// </summary>
        ActuatorConfigurationFile = ActuatorConfiguration,
        ConfigurationFile = ActuatorConfiguration,
        Configuration = ActuatorConfiguration,
        ActuatorTraceBack = TraceBack,
        ActuatorTraceback = TraceBack,
        ActuatorTracebackConfiguration = TraceBack,
        TraceBackFile = TraceBack,
        ActuatorFeedback = Feedback,
        FeedbackFile = Feedback,
        // The PD1460 stack's name for the actuator configuration files (.BMC) it keeps.
        MachineData = ActuatorConfiguration
    }
}

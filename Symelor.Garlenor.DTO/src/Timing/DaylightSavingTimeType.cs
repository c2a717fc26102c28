/*
 * Daylight saving modes for DataContract serialization. Only None, Rule, Fixed and Custom carry
 * EnumMember as contract members.
 */
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Timing
{
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [DataContract]
    public enum DaylightSavingTimeType
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Rule = 1,
        [EnumMember]
        Fixed = 2,
        /// <summary>
        /// Six aliases, two per value 0 to 2, without their own EnumMember.
        /// </summary>
        NoDaylightSavingTime = None,
        NONE = None,
        DynamicDaylightSavingTime = Rule,
        RULE_BASED = Rule,
        StaticDaylightSavingTime = Fixed,
        FIXED = Fixed,
        /// <summary>
        /// Custom is 3; without the explicit value it would still follow FIXED (2) as 3.
        /// </summary>
        [EnumMember]
        Custom = 3
    }
}

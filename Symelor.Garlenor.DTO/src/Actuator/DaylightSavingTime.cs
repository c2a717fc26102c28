namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    [global::System.Runtime.Serialization.DataContract]
    public enum DaylightSavingTime : byte
    {
        /// <summary>
        /// Members are marked for data-contract serialization, so renaming them changes the
        /// serialized form.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMember] None = 0, // deactivated daylight saving time
        [global::System.Runtime.Serialization.EnumMember] Rule = 1, // daylight saving time based on rule
        [global::System.Runtime.Serialization.EnumMember] Fixed = 2, // fixed daylight saving time (field start, end, offset)
        /// <summary>
        /// In this mode the offset comes from the programming device's timezone instead of stored
        /// fields.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMember] FromProgrammer = 3, // from programming device's timezone
        [global::System.Runtime.Serialization.EnumMember] Disabled = None,
        [global::System.Runtime.Serialization.EnumMember] Enabled = Rule,
    }
}

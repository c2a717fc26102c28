/*
 * Byte codes for file types, tagged with the PD1364Compatible or PD1460Compatible marker. Codes 1
 * to 16 cover the Elo, Est, ExosVn and PdDir files, 17 to 20 the Bam files, and 21 to 36 further
 * types. Many alias names reuse an existing number instead of adding one, so there are fewer
 * distinct values than names, and ToString on such a value may return any of its names.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum FileType : byte
    {
        /// <summary>
        /// Gaps at 5, 6 and 14 are intentional; new types must not reuse numbers.
        /// </summary>
        Unkown = 0,
        /// <summary>
        /// Types 1 to 16 are marked for the older protocol and 17 upward for the newer one.
        /// </summary>
        [PD1364Compatible]
        ActEloConfig = 1,
        [PD1364Compatible]
        ActEstConfig = 2,
        [PD1364Compatible]
        ActRes = 3,
        [PD1364Compatible]
        ActEloTraceback = 4,
        [PD1364Compatible]
        ActEloSummary = 7,
        [PD1364Compatible]
        ActEstSummary = 8,
        [PD1364Compatible]
        ActEstTraceback = 9,
        [PD1364Compatible]
        ActEloInfo = 10,
        [PD1364Compatible]
        ActEstInfo = 11,
        [PD1364Compatible]
        ActEloPartial = 12,
        [PD1364Compatible]
        ActEstPartial = 13,
        [PD1364Compatible]
        ActExosVnConfig = 15,
        [PD1364Compatible]
        PdDir = 16,
        /// <summary>
        /// From here the marker switches to PD1460Compatible, except for codes 21 to 23 further
        /// down.
        /// </summary>
        [PD1460Compatible]
        ActBamConfig = 17,
        [PD1460Compatible]
        ActBamTraceback = 18,
        [PD1460Compatible]
        ActBamDiagnostics = 19,
        [PD1460Compatible]
        ActBamCardLinkFeedback = 20,
        [PD1364Compatible]
        ActuatorConfigurationFile = ActEloConfig,
        [PD1364Compatible]
        Summary = ActEloSummary,
        [PD1364Compatible]
        Information = ActEloInfo,
        [PD1364Compatible]
        ExosVn = ActExosVnConfig,
        /// <summary>
        /// Partial and Traceback point to the Est variants, while Summary and Information point to
        /// the Elo variants.
        /// </summary>
        [PD1364Compatible]
        Partial = ActEstPartial,
        [PD1364Compatible]
        Traceback = ActEstTraceback,
        [PD1460Compatible]
        ActuatorConfiguration = ActBamConfig,
        /// <summary>
        /// ActuatorConfiguration and ActuatorDefault both map to 17, so once stored as a byte the
        /// two names cannot be told apart.
        /// </summary>
        [PD1460Compatible]
        ActuatorDefault = ActBamConfig,
        [PD1460Compatible]
        TracebackConfiguration = ActBamTraceback,
        [PD1460Compatible]
        Feedback = ActBamCardLinkFeedback,
        [PD1460Compatible]
        ActuatorFeedback = ActBamCardLinkFeedback,
        /// <summary>
        /// HardwareSpecific, User and MasterMediaCaring continue the numbering at 21 but carry the
        /// PD1364Compatible marker.
        /// </summary>
        [PD1364Compatible]
        HardwareSpecific = 21,
        [PD1364Compatible]
        User = 22,
        [PD1364Compatible]
        MasterMediaCaring = 23,
        [PD1460Compatible]
        Index = 24,
        [PD1460Compatible]
        ActuatorCardLinkUpdate = 25,
        [PD1460Compatible]
        ActuatorCardUserUpdate = 26,
        [PD1460Compatible]
        ActuatorConfigurationUpdate = 27,
        [PD1460Compatible]
        ActuatorGeneralInfo = 28,
        [PD1460Compatible]
        ActuatorMaintenanceMediaUpdate = 29,
        [PD1460Compatible]
        ActuatorOpening = 30,
        [PD1460Compatible]
        ActuatorPairing = 31,
        [PD1460Compatible]
        ActuatorReset = 32,
        [PD1460Compatible]
        ActuatorServiceVersionUpdate = 33,
        [PD1460Compatible]
        ActuatorShift = 34,
        [PD1460Compatible]
        ActuatorSpecial = 35,
        [PD1460Compatible]
        ActuatorSynchronization = 36,
    }
}

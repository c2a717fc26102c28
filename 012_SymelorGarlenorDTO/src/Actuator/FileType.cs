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
        [PD1460Compatible]
        ActBamConfig = 17,
        [PD1460Compatible]
        ActBamTraceback = 18,
        [PD1460Compatible]
        ActBamDiagnostics = 19,
        [PD1460Compatible]
        ActBamCardLinkFeedback = 20,
    }
}

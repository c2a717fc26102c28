/*
 * Kinds of master and security-chip setup, valued 0 to 7 in declared order.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.SecurityChip
{
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    public enum MasterType
    {
        MasterA,
        MasterB,
        StandaloneSc,
        OnlineSc,
        BnetSc,
        /// <summary>
        /// NumOfScTypes is 5, the count of the five values before it. ActivationCard (6) and
        /// NotActivated (7) lie after this count.
        /// </summary>
        NumOfScTypes,
        ActivationCard,
        NotActivated
    }
}

/*
 * Outcomes of joining a ZigBee network, valued 0 to 3, each marked only PD1460Compatible.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1460Compatible]
    public enum JoinZigBeeNetworkResult
    {
        [PD1460Compatible]
        Successful,
        [PD1460Compatible]
        GeneralError,
        [PD1460Compatible]
        UnspecifiedError,
        [PD1460Compatible]
        NoNetworkFound,
        /// <summary>
        /// Alias with value 3, equal to NoNetworkFound.
        /// </summary>
        CouldNotConnect = NoNetworkFound,
    }
}

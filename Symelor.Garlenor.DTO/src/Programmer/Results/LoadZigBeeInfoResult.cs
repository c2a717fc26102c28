/*
 * Outcomes of loading ZigBee information: 0 for success and 1 or 2 for errors, marked only
 * PD1460Compatible.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1460Compatible]
    public enum LoadZigBeeInfoResult
    {
        [PD1460Compatible]
        Successful,
        [PD1460Compatible]
        GeneralError,
        [PD1460Compatible]
        UnspecifiedError
    }
}

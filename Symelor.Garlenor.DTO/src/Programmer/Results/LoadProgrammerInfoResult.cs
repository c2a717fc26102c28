/*
 * Outcomes of loading programmer information, valued 0 to 3, with aliases for success and general
 * failure.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1364Compatible]
    [PD1460Compatible]
    public enum LoadProgrammerInfoResult
    {
        [PD1364Compatible]
        [PD1460Compatible]
        Successful,
        [PD1364Compatible]
        [PD1460Compatible]
        GeneralError,
        [PD1364Compatible]
        [PD1460Compatible]
        UnspecifiedError,
        /// <summary>
        /// Value 3, marked for neither target.
        /// </summary>
        ProgrammerInfoNotDefined,
        /// <summary>
        /// Completed is 0 and ExecutionFailed is 1.
        /// </summary>
        Completed = Successful,
        ExecutionFailed = GeneralError,
    }
}

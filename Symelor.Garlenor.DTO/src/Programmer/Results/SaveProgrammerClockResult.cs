/*
 * Reports how saving the programmer clock ended, with values 0 to 5 followed by aliases that reuse
 * them.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    /// <summary>
    /// The type carries both markers, but WrongSpc (3) is marked PD1460Compatible only.
    /// </summary>
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1364Compatible]
    [PD1460Compatible]
    public enum SaveProgrammerClockResult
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
        [PD1460Compatible]
        WrongSpc,
        /// <summary>
        /// ClockError is 4 here but 5 in LoadProgrammerClockResult, where ClockNotRunning takes 4.
        /// The two clock enums cannot be cast into each other.
        /// </summary>
        ClockError,
        ProgrammerClockNotDefined,
        Completed = Successful,
        ExecutionFailed = GeneralError,
        /// <summary>
        /// A third name for 0, alongside Successful and Completed.
        /// </summary>
        SaveProgrammerClockOk = Successful
    }
}

/*
 * Outcomes of loading the programmer clock, valued 0 to 6. Aliases map older names onto values 0
 * and 1.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1364Compatible]
    [PD1460Compatible]
    public enum LoadProgrammerClockResult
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
        /// WrongSpc (3) and ClockNotRunning (4) are marked for PD1460 only.
        /// </summary>
        [PD1460Compatible]
        WrongSpc,
        [PD1460Compatible]
        ClockNotRunning,
        /// <summary>
        /// ClockError (5) and ProgrammerClockNotDefined (6) carry no compatibility attribute.
        /// </summary>
        ClockError,
        ProgrammerClockNotDefined,
        /// <summary>
        /// Completed and LoadProgrammerClockOk both equal 0, and ExecutionFailed equals 1.
        /// </summary>
        Completed = Successful,
        ExecutionFailed = GeneralError,
        LoadProgrammerClockOk = Successful,
    }
}

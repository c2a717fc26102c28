/*
 * Lists the possible outcomes of formatting a memory card. The six real values run from 0 to 5 in
 * declared order. The PD1364Compatible and PD1460Compatible attributes mark which values each of
 * those two targets carries.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1364Compatible]
    [PD1460Compatible]
    public enum FormatMemoryResult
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
        [PD1364Compatible]
        InvalidMemoryCardInserted,
        [PD1364Compatible]
        [PD1460Compatible]
        MemoryCardNotAvailable,
        /// <summary>
        /// Value 5, with neither compatibility attribute.
        /// </summary>
        MemoryRemovedDuringFormatting,
        /// <summary>
        /// These four names are aliases of values above: Completed is 0, ExecutionFailed is 1,
        /// ProgrammerNotAvailable is 4 and MemoryNotFormatable is 3. They compare equal to those
        /// values, and ToString may print either name.
        /// </summary>
        Completed = Successful,
        ExecutionFailed = GeneralError,
        ProgrammerNotAvailable = MemoryCardNotAvailable,
        MemoryNotFormatable = InvalidMemoryCardInserted,
    }
}

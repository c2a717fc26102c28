/*
 * Reports how loading a set of actuator infos ended, with values 0 to 5 in member order followed
 * by four aliases that reuse them.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    /// <summary>
    /// Every member carries both device markers; the numbering is implicit, so new values belong
    /// after MemoryCardNotFormatted.
    /// </summary>
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1364Compatible]
    [PD1460Compatible]
    public enum LoadActuatorInfosResult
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
        [PD1460Compatible]
        MemoryCardNotAvailable,
        [PD1364Compatible]
        [PD1460Compatible]
        MemoryCardNotFormatted,
        /// <summary>
        /// ActuatorInfoNotAvailable is 5. It carries no device marker, and neither do the aliases
        /// after it.
        /// </summary>
        ActuatorInfoNotAvailable,
        Completed = Successful,
        ExecutionFailed = GeneralError,
        /// <summary>
        /// A missing programmer and a missing memory card share value 3, so a caller cannot tell
        /// them apart.
        /// </summary>
        ProgrammerNotAvailable = MemoryCardNotAvailable,
        /// <summary>
        /// This alias equals MemoryCardNotFormatted (4). In ImportFileResult the same name is a
        /// separate member with value 6.
        /// </summary>
        InvalidMemoryCardInserted = MemoryCardNotFormatted,
    }
}

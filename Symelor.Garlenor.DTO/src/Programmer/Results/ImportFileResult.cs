/*
 * Lists the outcomes of an import operation: values 0 to 14 follow member order, and the names
 * after ActuatorTracebackNotFound are aliases that reuse those values. Names shared with
 * ExportFileResult carry different numbers here; ElostarNotAvailable is 8 here and 6 there.
 * Casting a value from one enum to the other therefore changes its meaning.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    /// <summary>
    /// Implicit numbering from zero means reordering members renumbers them, so add new results at
    /// the end.
    /// </summary>
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1364Compatible]
    [PD1460Compatible]
    public enum ImportFileResult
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
        TracebackUnsupported,
        [PD1364Compatible]
        ProgrammingMasterNotPresent,
        [PD1364Compatible]
        [PD1460Compatible]
        MemoryCardNotAvailable,
        [PD1364Compatible]
        InvalidMemoryCardInserted,
        [PD1364Compatible]
        PartialStructuresNotSuppported,
        [PD1364Compatible]
        ElostarNotAvailable,
        /// <summary>
        /// Unlike ExportFileResult, NotConnected here is marked PD1364Compatible only.
        /// </summary>
        [PD1364Compatible]
        NotConnected,
        [PD1364Compatible]
        ElolegicNotAvailable,
        /// <summary>
        /// The only member marked PD1460Compatible alone.
        /// </summary>
        [PD1460Compatible]
        NotLoggedIn,
        /// <summary>
        /// ActuatorCommunicationError through ActuatorTracebackNotFound, values 12 to 14, and every
        /// alias below carry no device marker.
        /// </summary>
        ActuatorCommunicationError,
        ActuatorConfigurationFileNotFound,
        ActuatorTracebackNotFound,
        Completed = Successful,
        ExecutionFailed = GeneralError,
        ProgrammerNotAvailable = ProgrammingMasterNotPresent,
        MemoryCardNotFound = MemoryCardNotAvailable,
        MemoryCardNotSupported = InvalidMemoryCardInserted,
        ActuatorNotLoggedIn = NotLoggedIn,
        ImportFromActuatorFailedElolegicNotAvailable = ElolegicNotAvailable,
        ImportFromActuatorFailedElostarNotAvailable = ElostarNotAvailable,
        /// <summary>
        /// A member added after this line without an initializer would become 7 + 1 = 8, the value
        /// of ElostarNotAvailable.
        /// </summary>
        ImportFromActuatorFailedPartialStructuresNotSupported = PartialStructuresNotSuppported,
    }
}

/*
 * Lists the outcomes of an export operation: values 0 to 21 follow member order, and the names
 * after ExportFileFailed are aliases that reuse those values. Per-member markers record which
 * device family can report each outcome, PD1364Compatible, PD1460Compatible or both. Every alias
 * carries both markers, even where the member it aliases carries only one.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    /// <summary>
    /// Values are implicit and numbered by position from Successful = 0, so inserting or reordering
    /// members changes the number every existing member carries.
    /// </summary>
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1364Compatible]
    [PD1460Compatible]
    public enum ExportFileResult
    {
        /// <summary>
        /// Successful is 0, which is also the default value of any ExportFileResult field that is
        /// never assigned.
        /// </summary>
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
        /// ProgrammingMasterNotPresent through ElolegicNotAvailable, values 3 to 7, are marked
        /// PD1364Compatible only.
        /// </summary>
        [PD1364Compatible]
        ProgrammingMasterNotPresent,
        [PD1364Compatible]
        ActuatorConfigurationInvalid,
        [PD1364Compatible]
        PartialStructuresNotSuppported,
        [PD1364Compatible]
        ElostarNotAvailable,
        [PD1364Compatible]
        ElolegicNotAvailable,
        [PD1364Compatible]
        [PD1460Compatible]
        NotConnected,

        /// <summary>
        /// Only PD1460Compatible is marked here, while NotConnected above carries both markers, so
        /// the two device families report different subsets of this enum.
        /// </summary>
        [PD1460Compatible]
        NotLoggedIn,
        /// <summary>
        /// RemoteLoginFailed is 10. ActuatorNotAccessable below shares this value.
        /// </summary>
        [PD1364Compatible]
        RemoteLoginFailed,
        [PD1364Compatible]
        [PD1460Compatible]
        WrongProgrammingMaster,
        [PD1364Compatible]
        [PD1460Compatible]
        IncompatibleActuator,
        /// <summary>
        /// WrongFileCounter through BluetoothLowEnergyNotLicenced, values 13 to 17, are marked
        /// PD1460Compatible only.
        /// </summary>
        [PD1460Compatible]
        WrongFileCounter,
        /// <summary>
        /// Spc values are reported by PD1460Compatible devices only.
        /// </summary>
        [PD1460Compatible]
        WrongSpc,
        [PD1460Compatible]
        NotEnoughMemory,
        [PD1460Compatible]
        WrongSystemLevel,
        [PD1460Compatible]
        BluetoothLowEnergyNotLicenced,
        [PD1364Compatible]
        [PD1460Compatible]
        ActuatorCommunicationError,
        [PD1364Compatible]
        [PD1460Compatible]
        ActuatorInfoDataInvalid,
        [PD1364Compatible]
        [PD1460Compatible]
        ActuatorNotAvailable,
        [PD1364Compatible]
        [PD1460Compatible]
        ExportFileFailed,
        /// <summary>
        /// From here on, every name shares a number with an earlier member; Completed, FileExported
        /// and Successful are all 0. Because the values are shared, Enum.ToString may return any
        /// one of the names for a value, and a switch cannot list two names with the same value as
        /// separate cases.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        Completed = Successful,
        [PD1364Compatible]
        [PD1460Compatible]
        FileExported = Successful,
        [PD1364Compatible]
        [PD1460Compatible]
        ExecutionFailed = GeneralError,
        [PD1364Compatible]
        [PD1460Compatible]
        ProgrammerNotAvailable = ProgrammingMasterNotPresent,
        /// <summary>
        /// This alias carries both markers, while NotLoggedIn (9) carries only PD1460Compatible.
        /// Reading the markers from the two fields therefore gives different sets for the same
        /// value.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        ActuatorNotLoggedIn = NotLoggedIn,
        [PD1364Compatible]
        [PD1460Compatible]
        ActuatorSpcInvalid = WrongSpc,
        [PD1364Compatible]
        [PD1460Compatible]
        ActuatorWrongProgrammingMaster = WrongProgrammingMaster,
        /// <summary>
        /// Both this name and ActuatorWrongProgrammingMaster above equal 11.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        ExportToActuatorFailedMastersDoesNotFit = WrongProgrammingMaster,
        [PD1364Compatible]
        [PD1460Compatible]
        ActuatorWrongSystemLevel = WrongSystemLevel,
        [PD1364Compatible]
        [PD1460Compatible]
        ActuatorNotEnoughMemory = NotEnoughMemory,
        [PD1364Compatible]
        [PD1460Compatible]
        ActuatorFeedbackFileCounterError = WrongFileCounter,
        [PD1364Compatible]
        [PD1460Compatible]
        ActuatorNotAccessable = RemoteLoginFailed,
        [PD1364Compatible]
        [PD1460Compatible]
        ActuatorNotSupported = IncompatibleActuator,
        [PD1364Compatible]
        [PD1460Compatible]
        ExportToActuatorFailedElolegicNotAvailable = ElolegicNotAvailable,
        [PD1364Compatible]
        [PD1460Compatible]
        ExportToActuatorFailedElostarNotAvailable = ElostarNotAvailable,
        /// <summary>
        /// A member added after this line without an initializer would take 5 + 1 = 6, colliding
        /// with ElostarNotAvailable.
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        ExportToActuatorFailedPartialStructuresNotSupported = PartialStructuresNotSuppported,
    }
}

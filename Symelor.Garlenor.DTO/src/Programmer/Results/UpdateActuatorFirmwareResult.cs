/*
 * Reports how an actuator firmware update ended, with values 0 to 7 in member order and three
 * aliases.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    /// <summary>
    /// Marked PD1460Compatible only. Implicit numbering makes ActuatorNotIniReseted 3 and
    /// CommunicationError 7.
    /// </summary>
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1460Compatible]
    public enum UpdateActuatorFirmwareResult
    {
        [PD1460Compatible]
        Successful,
        [PD1460Compatible]
        GeneralError,
        [PD1460Compatible]
        UnspecifiedError,
        [PD1460Compatible]
        ActuatorNotIniReseted,
        /// <summary>
        /// FileNotFound is 4, BatteryLow is 5 and BadVersion is 6.
        /// </summary>
        [PD1460Compatible]
        FileNotFound,
        [PD1460Compatible]
        BatteryLow,
        [PD1460Compatible]
        BadVersion,
        [PD1460Compatible]
        CommunicationError,
        /// <summary>
        /// The aliases carry no marker: ActuatorBatteryLow equals 5 and WrongFileVersion equals 6.
        /// The last line lacks a trailing comma.
        /// </summary>
        ActuatorFirmwareUpdateOk = Successful,
        ActuatorBatteryLow = BatteryLow,
        WrongFileVersion = BadVersion
    }
}

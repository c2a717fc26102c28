/*
 * Reports how saving an actuator clock ended, with values 0 to 4 and two aliases.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Programmer.Results
{
    /// <summary>
    /// Marked PD1460Compatible only. Members number implicitly from zero, which makes SpcInvalid 4.
    /// </summary>
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    [PD1460Compatible]
    public enum SaveActuatorClockResult
    {
        [PD1460Compatible]
        Successful,
        [PD1460Compatible]
        GeneralError,
        [PD1460Compatible]
        UnspecifiedError,
        [PD1460Compatible]
        NotLoggedIn,
        [PD1460Compatible]
        SpcInvalid,
        /// <summary>
        /// The two aliases equal NotLoggedIn (3) and SpcInvalid (4) and carry no marker. The last
        /// name has no trailing comma, so any addition needs one.
        /// </summary>
        MagnetmanActuatorNotLoggedIn = NotLoggedIn,
        MagnetmanActuatorSpcInvalid = SpcInvalid
    }
}

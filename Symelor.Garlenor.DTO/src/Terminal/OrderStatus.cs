/*
 * States a terminal order can take, valued 0 to 6. Running is 0, so a default OrderStatus reads as
 * Running.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Terminal
{
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    public enum OrderStatus
    {
        Running,
        FinishedMessage,
        ErrorCommand,
        FinishedError,
        FinishedLicenceError,
        FinishedOk,
        Suspended
    }
}

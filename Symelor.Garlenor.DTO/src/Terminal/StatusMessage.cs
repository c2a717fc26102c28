/*
 * Kinds of status message from a terminal, valued 0 to 6. The default value 0 is
 * MediaTracebackAvailable rather than a neutral state.
 */
using System.Diagnostics.CodeAnalysis;

namespace Symelor.Garlenor.DTO.Terminal
{
    [SuppressMessage("microsoft.maintainabilitytools", "MT0011:InvalidMemberGroup", Justification = "Is enough.")]
    public enum StatusMessage
    {
        MediaTracebackAvailable,
        ValidationAcknowledged,
        UpdateAcknowledged,
        TerminalStateOk,
        TerminalStateNotOk,
        LegicLaunchData,
        TerminalFirmwareVersion
    }
}

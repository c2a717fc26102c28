/*
 * Opens or closes a tunnel through the tunneling service with one frame: opcode 0x00 followed by
 * 0x01 to open or 0x00 to close. The 0x01 confirmation's second byte ends the command as a
 * TunnelingResult. A one-byte confirmation ends it with InvalidConfirmationStructure, and other
 * payloads are ignored.
 */
using System;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Services.Tunneling.Commands
{
    [Serializable]
    class TunnelCommand : Command
    {
        protected override Service Service => TunnelingService.Instance;

        internal TunnelCommand(bool openTunnel)
        {
            if (openTunnel)
            {
                AddFrame(new byte[] { 0x00, 0x01 });
            }
            else
            {
                AddFrame(new byte[] { 0x00, 0x00 });
            }
            // One step, because the single confirmation completes the command.
            TotalSteps = 1;
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0)
            {
                if (receivedFrame.Payload[0] == 0x01)
                {
                    if (receivedFrame.Payload.Length >= 2)
                    {
                        CommandExecuted((TunnelingResult)receivedFrame.Payload[1]);
                    }
                    else
                    {
                        CommandExecuted(CommandResult.InvalidConfirmationStructure);
                    }
                }
            }
        }
    }
}

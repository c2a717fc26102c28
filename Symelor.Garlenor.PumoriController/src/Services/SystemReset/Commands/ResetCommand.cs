/*
 * Asks the system reset service for a reset using one frame, opcode 0x00 followed by the reset
 * type byte, and ends with the 0x01 confirmation's status byte cast to SystemResetResult.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System;

namespace Symelor.Garlenor.PumoriController.Services.SystemReset.Commands
{
    [Serializable]
    class ResetCommand : Command
    {
        protected override Service Service => SystemResetService.Instance;

        internal ResetCommand(ResetType resetType)
        {           
            // Only the low byte of the enum value is sent, so a value of 1 gives the frame 00 01.
            AddFrame(new byte[] { 0x00, (byte)resetType});
            TotalSteps = 1;
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            // An empty or other payload is ignored, and a 0x01 payload with no status byte ends
            // with InvalidConfirmationStructure.
            if (receivedFrame.Payload.Length > 0)
            {
                if (receivedFrame.Payload[0] == 0x01)
                {
                    if (receivedFrame.Payload.Length >= 2)
                    {
                        CommandExecuted((SystemResetResult)receivedFrame.Payload[1]);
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

/*
 * Sends a single 0x02 shutdown request to the system reset service and ends with the 0x03
 * confirmation's status byte cast to SystemResetResult.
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
    class ShutdownCommand : Command
    {
        protected override Service Service => SystemResetService.Instance;

        internal ShutdownCommand()
        {            
            AddFrame(new byte[] { 0x02 });
            TotalSteps = 1;
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            // An empty or other payload is ignored, and a 0x03 payload with no status byte ends
            // with InvalidConfirmationStructure.
            if (receivedFrame.Payload.Length > 0)
            {
                if (receivedFrame.Payload[0] == 0x03)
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

/*
 * Sends a single 0x00 request to the security service and ends on the 0x01 confirmation. The
 * confirmation's second byte is stored in Result and passed to CommandExecuted as a
 * SecurityResult, and a confirmation without that byte ends with InvalidConfirmationStructure.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System;

namespace Symelor.Garlenor.PumoriController.Services.Security.Commands
{
    [Serializable]
    class CheckPinCommand : Command
    {
        protected override Service Service => SecurityService.Instance;

        internal CheckPinCommand()
        {
            // Create command: CMD=0x00
            this.TotalSteps = 1;
            this.AddFrame(new byte[] { 0x00 });
        }

        /// <summary>
        /// An empty payload, or one with another first byte, is ignored and leaves the command
        /// waiting for its confirmation.
        /// </summary>
        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            // Validate confirmation: CMD=0x01
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x01)
            {
                if (receivedFrame.Payload.Length >= 2)
                {
                    this.Result = (SecurityResult)receivedFrame.Payload[1];
                    this.CommandExecuted((SecurityResult)receivedFrame.Payload[1]);
                }
                else
                {
                    this.CommandExecuted(CommandResult.InvalidConfirmationStructure);
                }
            }
        }

        /// <summary>
        /// Holds the raw status byte cast to SecurityResult, and keeps its default until a complete
        /// confirmation arrives.
        /// </summary>
        public SecurityResult Result { get; private set; }

    }
}

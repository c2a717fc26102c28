/*
 * Sends a single 0x05 request to the security service and completes on the 0x06 confirmation,
 * keeping that confirmation's status byte in Result as a SecurityResult.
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
    class ResetPinCommand : Command
    {
        protected override Service Service => SecurityService.Instance;

        internal ResetPinCommand()
        {
            TotalSteps = 1;
            AddFrame(new byte[] { 0x05 });
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            // Only a payload starting with 0x06 is handled; a one-byte one ends with
            // InvalidConfirmationStructure, and other frames are ignored.
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x06)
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
        /// Keeps its default value until a confirmation with a status byte has been received.
        /// </summary>
        public SecurityResult Result { get; private set; }

    }
}

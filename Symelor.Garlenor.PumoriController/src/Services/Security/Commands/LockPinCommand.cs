/*
 * Sends a single 0x03 request to the security service and completes on the 0x04 confirmation,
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
    class LockPinCommand : Command
    {
        protected override Service Service => SecurityService.Instance;

        internal LockPinCommand()
        {
            TotalSteps = 1;
            AddFrame(new byte[] { 0x03 });
        }

        /// <summary>
        /// Only a payload starting with 0x04 is handled; a one-byte one ends with
        /// InvalidConfirmationStructure, and other frames are ignored.
        /// </summary>
        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x04)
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

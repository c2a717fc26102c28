/*
 * Queries the text resources service for the maximum text length with a single 0x0C request. The
 * 0x0D confirmation carries a status byte at offset 1 and the length at offset 2. A status of 0
 * stores the length and ends successfully, and any other status ends with that byte as a
 * TextResourcesResult.
 */
using System;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Services.TextResources.Commands
{
    [Serializable]
    class GetMaxTextLengthCommand : Command
    {
        /// <summary>
        /// Stays 0 unless a successful confirmation has arrived.
        /// </summary>
        internal byte MaxTextLength { get; private set; }

        protected override Service Service => TextResourcesService.Instance;

        internal GetMaxTextLengthCommand()
        {
            TotalSteps = 1;
            AddFrame(new byte[] { 0x0C });
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0)
            {
                if (receivedFrame.Payload[0] == 0x0D)
                {
                    // Three bytes are needed: opcode, status and value. A shorter reply ends with
                    // InvalidConfirmationStructure, and other opcodes are ignored.
                    if (receivedFrame.Payload.Length >= 3)
                    {
                        if (receivedFrame.Payload[1] == 0x00)
                        {
                            MaxTextLength = receivedFrame.Payload[2];
                            CommandExecuted();
                        }
                        else
                        {
                            CommandExecuted((TextResourcesResult)receivedFrame.Payload[1]);
                        }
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

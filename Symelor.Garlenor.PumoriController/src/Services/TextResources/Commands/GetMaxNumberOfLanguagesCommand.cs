/*
 * Queries the text resources service for the maximum number of languages with a single 0x0A
 * request. The 0x0B confirmation carries a status byte at offset 1 and the count at offset 2. A
 * status of 0 stores the count and ends successfully, and any other status ends with that byte as
 * a TextResourcesResult.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System;

namespace Symelor.Garlenor.PumoriController.Services.TextResources.Commands
{
    [Serializable]
    class GetMaxNumberOfLanguagesCommand : Command
    {
        /// <summary>
        /// Stays 0 unless a successful confirmation has arrived.
        /// </summary>
        internal byte MaxNumberOfLanguages { get; private set; }

        protected override Service Service => TextResourcesService.Instance;

        internal GetMaxNumberOfLanguagesCommand()
        {
            TotalSteps = 1;
            AddFrame(new byte[] { 0x0A });
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0)
            {
                if (receivedFrame.Payload[0] == 0x0B)
                {
                    // Three bytes are needed: opcode, status and value. A shorter reply ends with
                    // InvalidConfirmationStructure, and other opcodes are ignored.
                    if (receivedFrame.Payload.Length >= 3)
                    {
                        if (receivedFrame.Payload[1] == 0x00)
                        {
                            MaxNumberOfLanguages = receivedFrame.Payload[2];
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

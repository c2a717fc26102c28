/*
 * Queries the text resources service for the code page number with a single 0x08 request. The 0x09
 * confirmation carries a status byte at offset 1 and the number at offset 2. A status of 0 stores
 * the number and ends the command successfully, and any other status ends it with that byte as a
 * TextResourcesResult.
 */
using System;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Services.TextResources.Commands
{
    [Serializable]
    class GetCodePageCommand : Command
    {
        /// <summary>
        /// Stays 0 unless a successful confirmation has arrived.
        /// </summary>
        internal byte CodePageNumber { get; private set; }

        protected override Service Service => TextResourcesService.Instance;

        internal GetCodePageCommand()
        {
            TotalSteps = 1;
            AddFrame(new byte[] { 0x08 });
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0)
            {
                if (receivedFrame.Payload[0] == 0x09)
                {
                    // Three bytes are needed: opcode, status and value. A shorter reply ends with
                    // InvalidConfirmationStructure, and other opcodes are ignored.
                    if (receivedFrame.Payload.Length >= 3)
                    {
                        if (receivedFrame.Payload[1] == 0x00)
                        {
                            CodePageNumber = receivedFrame.Payload[2];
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

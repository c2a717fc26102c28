/*
 * Queries the capacity of the device drive. A single 0x18 byte is sent, and a 0x19 reply with a
 * zero status supplies two big-endian 32-bit values, total and used size, before the command
 * completes. A nonzero status ends it with that file-system result.
 */
using System;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem.Commands
{
    [Serializable]
    internal class DriveInfoCommand : Command
    {
        #region Properties

        protected override Service Service => FileSystemService.Instance;

        internal uint TotalSize { get; private set; }

        internal uint UsedSize { get; private set; }

        #endregion

        internal DriveInfoCommand()
        {
            TotalSteps = 1;
            AddFrame(new byte[] { 0x18 });
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x19)
            {
                // Two header bytes plus two four-byte values means at least 10 bytes.
                if (receivedFrame.Payload.Length >= 2 + 2 * sizeof(uint))
                {
                    if (receivedFrame.Payload[1] == 0)
                    {
                        // Total size occupies bytes 2–5 and used size bytes 6–9; the ref index
                        // advances by four after each read, so 00 00 10 00 gives 4096.
                        int i = 2;

                        TotalSize = receivedFrame.Payload.ToUInt32BigEndian(ref i);
                        UsedSize = receivedFrame.Payload.ToUInt32BigEndian(ref i);
                        
                        CommandExecuted();
                    }
                    else
                        CommandExecuted((ResultCodes.FileSystemResult)receivedFrame.Payload[1]);
                }
                else
                    CommandExecuted(ResultCodes.CommandResult.InvalidConfirmationStructure);
            }
        }

        #endregion
    }
}

/*
 * Asks the device to create a directory in one round trip. The constructor queues a single frame
 * of code 0x02 followed by the zero-terminated name. The 0x03 confirmation ends the command with
 * its second byte cast to a file-system result, zero included. Other replies are left untouched.
 */
using System;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem.Commands
{
    [Serializable]
    internal class CreateDirectoryCommand : Command
    {
        #region Properties

        protected override Service Service => FileSystemService.Instance;

        internal string DirectoryName { get; private set; }

        #endregion

        internal CreateDirectoryCommand(string directoryName)
        {
            TotalSteps = 1;
            DirectoryName = directoryName;

            // One byte for the code, one per name character and one for the terminator: "data"
            // gives 6 bytes.
            byte[] frame = new byte[2 + DirectoryName.Length];

            frame[0] = 0x02;

            int i = 1;
            DirectoryName.ToAsciiByteArrayZeroTerminated(ActiveStringEncoding, frame, ref i);

            AddFrame(frame);
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x03)
            {
                // At least two bytes are needed to reach the status byte; any extra bytes are
                // ignored.
                if (receivedFrame.Payload.Length >= 2)
                    CommandExecuted((ResultCodes.FileSystemResult)receivedFrame.Payload[1]);
                else
                    CommandExecuted(ResultCodes.CommandResult.InvalidConfirmationStructure);
            }
        }

        #endregion

        public override string ToString()
        {
            return $"CreateDirectoryCommand => New directory name: {DirectoryName}";
        }
    }
}

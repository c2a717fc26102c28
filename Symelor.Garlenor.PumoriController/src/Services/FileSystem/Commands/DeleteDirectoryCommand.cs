/*
 * Removes a directory on the device with a single request and confirmation. Code 0x0a plus the
 * zero-terminated name goes out, and a 0x0b reply completes the command with its status byte as a
 * file-system result. Replies starting with any other byte are not acted on.
 */
using System;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem.Commands
{
    [Serializable]
    internal class DeleteDirectoryCommand : Command
    {
        #region Properties

        protected override Service Service => FileSystemService.Instance;

        internal string DeletedDirectoryName { get; private set; }

        #endregion

        internal DeleteDirectoryCommand(string directoryNameToDelete)
        {
            TotalSteps = 1;
            DeletedDirectoryName = directoryNameToDelete;

            // Length is the name plus two: index 0 holds the code, followed by the characters and
            // a terminating byte.
            byte[] frame = new byte[2 + DeletedDirectoryName.Length];

            frame[0] = 0x0a;

            int i = 1;
            DeletedDirectoryName.ToAsciiByteArrayZeroTerminated(ActiveStringEncoding, frame, ref i);

            AddFrame(frame);
        }

        #region Overridden Methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x0b)
            {
                // Unlike the other directory commands, this one demands exactly two bytes, so a
                // 0x0b reply with trailing bytes ends as an invalid confirmation structure.
                if (receivedFrame.Payload.Length == 2)
                    CommandExecuted((ResultCodes.FileSystemResult)receivedFrame.Payload[1]);
                else
                    CommandExecuted(ResultCodes.CommandResult.InvalidConfirmationStructure);
            }
        }

        #endregion

        public override string ToString()
        {
            return $"Directory to delete: '{DeletedDirectoryName}'";
        }
    }
}

/*
 * Asks the device to switch its current directory. The constructor builds one request frame
 * holding code 0x0e and the zero-terminated name. ValidFrameReceived finishes the command when the
 * 0x0f confirmation arrives, passing its status byte on as a file-system result. Replies with any
 * other first byte are ignored here.
 */
using System;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem.Commands
{
    [Serializable]
    internal class ChangeDirectoryCommand : Command
    {
        #region Properties

        protected override Service Service => FileSystemService.Instance;

        internal string DirectoryNameToChangeTo { get; private set; }

        #endregion

        internal ChangeDirectoryCommand(string directoryName)
        {
            TotalSteps = 1;
            DirectoryNameToChangeTo = directoryName;

            // Sized at one byte per character plus the 0x0e code and the terminator; for "logs"
            // the frame is 6 bytes, with the name written from index 1.
            byte[] frame = new byte[2 + DirectoryNameToChangeTo.Length];
            frame[0] = 0x0e;

            int i = 1;
            DirectoryNameToChangeTo.ToAsciiByteArrayZeroTerminated(ActiveStringEncoding, frame, ref i);

            AddFrame(frame);
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x0f)
            {
                // The status sits in byte 1, so a bare one-byte 0x0f confirmation is reported as
                // an invalid confirmation structure.
                if (receivedFrame.Payload.Length >= 2)
                    CommandExecuted((ResultCodes.FileSystemResult)receivedFrame.Payload[1]);
                else
                    CommandExecuted(ResultCodes.CommandResult.InvalidConfirmationStructure);
            }
        }

        #endregion

        public override string ToString()
        {
            return $"ChangeDirectoryCommand => Directory name to change to: '{DirectoryNameToChangeTo}'";
        }
    }
}

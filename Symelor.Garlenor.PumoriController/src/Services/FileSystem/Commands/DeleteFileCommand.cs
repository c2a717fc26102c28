/*
 * Deletes a file on the device, named directly or taken from a programmer file header that is kept
 * for callers. One frame of code 0x0c and the zero-terminated name is sent under a configurable
 * frame timeout. The 0x0d reply carries a big-endian count of deleted files, which is stored
 * before the command completes with result code zero.
 */
using System;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem.Commands
{
    [Serializable]
    internal class DeleteFileCommand : Command
    {
        #region Properties

        protected override Service Service => FileSystemService.Instance;

        public override Int32 TimeoutFrame => ConfigurableValues.PumoriDeleteFileCommandTimeoutFrame;

        internal string DeletedFileName { get; private set; }
        internal ushort NumberOfDeletedFiles { get; private set; }
        internal ProgrammerFileHeader DeletedFile { get; private set; }

        #endregion

        internal DeleteFileCommand(string fileNameToDelete)
        {
            TotalSteps = 1;
            DeletedFileName = fileNameToDelete;

            byte[] frame = new byte[2 + DeletedFileName.Length];
            frame[0] = 0x0c;

            int i = 1;
            DeletedFileName.ToAsciiByteArrayZeroTerminated(ActiveStringEncoding, frame, ref i);

            AddFrame(frame);
        }

        /// <summary>
        /// Chains to the name constructor, so the frame is built from the header's FileName before
        /// the header itself is stored.
        /// </summary>
        internal DeleteFileCommand(ProgrammerFileHeader headerFile) : this(headerFile.FileName)
        {
            DeletedFile = headerFile;
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x0d)
            {
                // Bytes 1 and 2 hold the count; for example, payload 0x0d 0x00 0x02 yields
                // NumberOfDeletedFiles = 2.
                if (receivedFrame.Payload.Length >= 3)
                {
                    int i = 1;
                    NumberOfDeletedFiles = receivedFrame.Payload.ToUInt16BigEndian(ref i);
                    
                    // No status byte is read from this reply, so every well-formed confirmation
                    // ends with result zero whatever the count.
                    CommandExecuted((ResultCodes.FileSystemResult)0);
                }
                else
                    CommandExecuted(ResultCodes.CommandResult.InvalidConfirmationStructure);
            }
        }

        #endregion

        public override string ToString()
        {
            return $"DeleteFileCommand => File name: {DeletedFileName}";
        }
    }
}

/*
 * Formats the controller's drive with a one-byte request and ends on the format confirmation,
 * passing its result byte on as a file system result.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using System;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem.Commands
{
    [Serializable]
    internal class FormatDriveCommand : Command
    {
        protected override Service Service => FileSystemService.Instance;

        internal FormatDriveCommand()
        {

            TotalSteps = 1;

            AddFrame(new byte[]

                {
                    (byte)FileSystemServiceRequestId.FormatDriveRequest
                }
            );
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (    receivedFrame.Payload.Length != 0
                 && receivedFrame.Payload[0] == (byte)FileSystemServiceConfirmationId.FormatDriveConfirmation)
            {
                if (receivedFrame.Payload.Length >= 2)
                {
                    // Every result byte, success or error, is passed on as it arrives; only a
                    // reply missing that byte becomes an invalid confirmation structure.
                    FileSystemResult fsResult = (FileSystemResult)receivedFrame.Payload[1];
                    CommandExecuted(fsResult);
                }
                else
                {
                    CommandExecuted(CommandResult.InvalidConfirmationStructure);
                }
            }
        }
    }
}

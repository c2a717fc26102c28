/*
 * Asks the controller's file system for the current directory with a one-byte request and stores
 * the returned path in FullDirectoryName. On a successful confirmation, the path is decoded as a
 * zero-terminated string from byte 2 in the active encoding; any other result is passed through
 * unchanged.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System;
using System.Reflection;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem.Commands
{
    [Serializable]
    internal class GetCurrentDirectoryCommand : Command
    {
        protected override Service Service => FileSystemService.Instance;

        internal string FullDirectoryName { get; private set; }

        internal GetCurrentDirectoryCommand()
        {

            TotalSteps = 1;

            AddFrame(new byte[]

                {
                    (byte)FileSystemServiceRequestId.FileCommandListRequest
                }
            );
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if(    receivedFrame.Payload.Length != 0
                && receivedFrame.Payload[0] == (byte)FileSystemServiceConfirmationId.FileCommandListConfirmation)
            {
                // A matching reply shorter than two bytes has no result byte and ends the command
                // as an invalid confirmation structure.
                if(receivedFrame.Payload.Length >= 2) 
                { 
                    FileSystemResult result = (FileSystemResult)receivedFrame.Payload[1];
                    switch (result)
                    {
                        case FileSystemResult.Successful:
                            // A successful reply with no bytes after the result gives an empty
                            // path rather than null.
                            if(receivedFrame.Payload.Length > 2)
                            {
                                // A decoding exception is logged when logging is on and reported
                                // as StringNotZeroTerminated; the return stops the later
                                // CommandExecuted call from running a second time.
                                try
                                {
                                    int index = 2;
                                    FullDirectoryName
                                        = receivedFrame
                                            .Payload
                                            .ToAsciiStringZeroTerminated(ActiveStringEncoding, ref index);
                                }
                                catch (Exception exc)
                                {
                                    if (Logger.IsOn)
                                    {
                                        Logger.LogCatch(MethodBase.GetCurrentMethod(), exc);
                                    }
                                    CommandExecuted(CommandResult.StringNotZeroTerminated);
                                    return;
                                }
                            }
                            else
                            {
                                FullDirectoryName = string.Empty;
                            }
                            CommandExecuted();
                            break;
                        default:
                            // Byte 1 is read again here and gives the same value as result.
                            FileSystemResult fsErrorResult = (FileSystemResult)receivedFrame.Payload[1];
                            CommandExecuted(fsErrorResult);
                            break;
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

/*
 * Locks or unlocks the programmer with a single two-byte request whose second byte is 1 to lock
 * and 0 to unlock. The command finishes on the matching confirmation, with success on NoError or
 * with the returned file overview result otherwise.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using System;

namespace Symelor.Garlenor.PumoriController.Services.FileOverview.Commands
{
    [Serializable]
    internal class ProgrammerLockCommand : Command
    {
        protected override Service Service => FileOverviewService.Instance;

        internal bool LockProgrammer { get; private set; }

        internal ProgrammerLockCommand(bool lockProgrammer)
        {
            TotalSteps = 1;

            byte lockProgrammerCommand = (byte)(lockProgrammer ? 0x01 : 0x00);

            AddFrame(new byte[]
                {
                    (byte)FileOverviewServiceRequestId.ProgrammerLockRequest,
                    lockProgrammerCommand
                }
            );
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            // Frames with another identifier are ignored and do not end the command; a matching
            // reply shorter than two bytes ends it as an invalid confirmation structure.
            if(receivedFrame.Payload.Length != 0 
                && receivedFrame.Payload[0] == (byte)FileOverviewServiceConfirmationId.ProgrammerLockConfirmation)
            {
                if (receivedFrame.Payload.Length >= 2)
                {
                    if (receivedFrame.Payload[1] == (byte)FileOverviewResult.NoError)
                    {
                        CommandExecuted();
                    }
                    else
                    {
                        CommandExecuted((FileOverviewResult)receivedFrame.Payload[1]);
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

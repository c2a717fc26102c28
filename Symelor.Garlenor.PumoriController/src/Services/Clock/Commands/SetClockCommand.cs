/*
 * Writes a given TimeStamp to the device as a five-byte request frame. It finishes with the clock
 * result carried in the matching confirmation and ignores other frames.
 */
using System;

using Symelor.Shared.Common.Timing;
using Symelor.Shared.Common.Extensions;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.Clock.Commands
{
    [Serializable]
    internal class SetClockCommand : Command
    {
        #region Properties

        protected override Service Service
        {
            get
            {
                return ClockService.Instance;
            }
        }

        internal TimeStamp Clock
        {
            get;
            private set;
        }

        #endregion

        internal SetClockCommand(TimeStamp clock)
        {
            TotalSteps = 1;

            Clock = clock;
            
            // One opcode byte plus four bytes for TotalSeconds, written big-endian: 0x0001E240
            // becomes 00 01 E2 40 after the opcode.
            byte[] requestData = new byte[5];
            requestData[0] = (byte)ClockElementOfProcedure.SetClockRequest;
            int offset = 1;
            Clock.TotalSeconds.ToByteArrayBigEndian(requestData, ref offset);
            AddFrame(requestData);
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length != 0 && receivedFrame.Payload[0] == (byte)ClockElementOfProcedure.SetClockConfirmation)
            {
                if (receivedFrame.Payload.Length >= 2)
                {
                    // Success is not tested here. The result byte always goes through the
                    // ClockResult overload, and the converter maps every value, including the
                    // successful one.
                    CommandExecuted((ClockResult)receivedFrame.Payload[1]);
                }
                else
                {
                    CommandExecuted(CommandResult.InvalidConfirmationStructure);
                }
            }
        }
    }
}

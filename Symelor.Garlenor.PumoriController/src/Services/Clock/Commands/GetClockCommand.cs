/*
 * Asks the device for its clock with a single one-byte request frame. From the matching
 * confirmation it reads a result byte and a four-byte big-endian seconds value into CurrentClock,
 * then finishes the command with success or with the reported clock error.
 */
using System;

using Symelor.Shared.Common.Timing;
using Symelor.Shared.Common.Extensions;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.Clock.Commands
{
    [Serializable]
    internal class GetClockCommand : Command
    {
        #region Properties

        protected override Service Service
        {
            get
            {
                return ClockService.Instance;
            }
        }

        internal TimeStamp CurrentClock
        {
            get; private set;
        }

        #endregion

        internal GetClockCommand()
        {
            TotalSteps = 1;

            AddFrame(new byte[] { (byte)ClockElementOfProcedure.GetClockRequest });
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            // Frames whose first byte is not the get-clock confirmation are ignored and the
            // command keeps waiting. A confirmation is opcode, result, then four clock bytes,
            // hence the six-byte minimum.
            if (receivedFrame.Payload.Length != 0 && receivedFrame.Payload[0] == (byte)ClockElementOfProcedure.GetClockConfirmation)
            {
                if (receivedFrame.Payload.Length >= 6)
                {
                    if (receivedFrame.Payload[1] == (byte)ClockResult.Successful)
                    {
                        int offset = 2;
                        // Bytes 2–5 form the value, counterpart of the TotalSeconds
                        // SetClockCommand writes; e.g. 00 00 01 2C gives 300.
                        CurrentClock = new TimeStamp(receivedFrame.Payload.ToUInt32BigEndian(ref offset));

                        CommandExecuted();
                    }
                    else
                    {
                        CommandExecuted((ClockResult)receivedFrame.Payload[1]);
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

/*
 * Fetches the firmware checksum in one exchange. A lone 0x04 byte goes out, and a 0x05 reply with
 * zero status carries a 16-bit big-endian checksum in bytes 2–3. Any other status is reported as a
 * firmware result.
 */
using System;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.Firmware.Commands
{
    [Serializable]
    internal class GetChecksumCommand : Command
    {
        #region Properties

        protected override Service Service => FirmwareService.Instance;

        /// <summary>
        /// Calculated checksum of Firmware
        /// </summary>
        internal UInt16 Checksum { get; private set; }

        #endregion

        internal GetChecksumCommand()
        {
            TotalSteps = 1;
            AddFrame(new byte[] { 0x04 });
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x05)
            {
                // Four bytes are needed: the code, the status and two checksum bytes.
                if (receivedFrame.Payload.Length >= 4)
                {
                    if (receivedFrame.Payload[1] == 0)
                    {
                        int i = 2;
                        // For example, bytes 12 34 give 0x1234 (4660).
                        Checksum = receivedFrame.Payload.ToUInt16BigEndian(ref i);
                        CommandExecuted();
                    }
                    else
                        CommandExecuted((ResultCodes.FirmwareResult)receivedFrame.Payload[1]);
                }
                else
                    CommandExecuted(ResultCodes.CommandResult.InvalidConfirmationStructure);
            }
        }

        #endregion
    }
}

/*
 * Asks the device for its firmware version string. Request 0x02 is answered by reply 0x03, which
 * holds a status byte followed by zero-terminated text from byte 2. That text is handed to
 * FirmwareVersion to build the stored value. A nonzero status ends the command as a firmware
 * result.
 */
using System;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.Firmware.Commands
{
    [Serializable]
    internal class GetFirmwareVersionCommand : Command
    {
        #region Properties

        protected override Service Service => FirmwareService.Instance;

        /// <summary>
        /// Firmware version and name
        /// </summary>
        internal FirmwareVersion FirmwareVersion { get; private set; }

        #endregion

        internal GetFirmwareVersionCommand()
        {
            TotalSteps = 1;
            AddFrame(new byte[] { 0x02 });
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x03)
            {
                // A reply shorter than 15 bytes counts as malformed, so the payload must reach at
                // least byte 14.
                if (receivedFrame.Payload.Length >= 15)
                {
                    if (receivedFrame.Payload[1] == 0)
                    {
                        int i = 2;
                        // The string is read from byte 2 up to its terminator.
                        FirmwareVersion = new FirmwareVersion(receivedFrame.Payload.ToAsciiStringZeroTerminated(ActiveStringEncoding, ref i));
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

/*
 * Tells the device to begin a firmware update with a single 0x00 byte. It then waits for the 0x01
 * confirmation, whose status byte decides between success and a firmware result code. The frame
 * timeout comes from its own configurable value.
 */
using System;

using Symelor.Garlenor.PumoriController.Communication;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.Firmware.Commands
{
    [Serializable]
    internal class StartFirmwareUpdateCommand : Command
    {
        #region Properties

        public override int TimeoutFrame => ConfigurableValues.PumoriStartFirmwareUpdateCommandTimeoutFrame;

        protected override Service Service => FirmwareService.Instance;

        #endregion

        internal StartFirmwareUpdateCommand()
        {
            TotalSteps = 1;
            AddFrame(new byte[] { 0x00 });
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x01)
            {
                // Code and status make two bytes; any extra bytes are ignored.
                if (receivedFrame.Payload.Length >= 2)
                {
                    if (receivedFrame.Payload[1] == 0)
                        CommandExecuted();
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

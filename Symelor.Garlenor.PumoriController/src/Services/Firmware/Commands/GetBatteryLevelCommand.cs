/*
 * Reads the device battery level in one exchange. Request 0x06 is answered by reply 0x07, whose
 * byte 1 is a status and byte 2 the level, which is stored before the command completes. A nonzero
 * status ends it as a firmware result, and a shorter reply as an invalid structure.
 */
using System;

using Symelor.Garlenor.PumoriController.Communication;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.Firmware.Commands
{
    [Serializable]
    internal class GetBatteryLevelCommand : Command
    {
        #region Properties

        protected override Service Service => FirmwareService.Instance;

        /// <summary>
        /// Battery load from 0 to 100%
        /// </summary>
        internal byte BatteryLevel { get; private set; }

        #endregion

        internal GetBatteryLevelCommand()
        {
            TotalSteps = 1;
            AddFrame(new byte[] { 0x06 });
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 0x07)
            {
                // Code, status and level make three bytes.
                if (receivedFrame.Payload.Length >= 3)
                {
                    if (receivedFrame.Payload[1] == 0)
                    {
                        // The level is taken as sent, with no range check against 0–100.
                        BatteryLevel = receivedFrame.Payload[2];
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

/*
 * Sends request code 16 to the remote actuator service. On reply code 17 with a zero status, it
 * stores byte 2 as a flag in HasDaylightSavingTimeAdjusted and then completes. A nonzero status
 * ends the command as a remote-actuator result, and a reply shorter than three bytes as an invalid
 * structure. The request carries no clock value, and the frame timeout is configurable.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.RemoteActuator.Commands
{
    internal class SetActuatorClockCommand : Command
    {
        #region Properties

        public override int TimeoutFrame => ConfigurableValues.PumoriSetActuatorClockCommandTimeoutFrame;
        protected override Service Service => Symelor.Garlenor.PumoriController.Services.Parameter.RemoteActuatorService.Instance;

        /// <summary>
        /// Do we have to adjust for daylight saving time
        /// </summary>
        public bool HasDaylightSavingTimeAdjusted { get; private set; }

        #endregion

        /// <summary>
        /// Unlike the other commands, this constructor does not set TotalSteps.
        /// </summary>
        internal SetActuatorClockCommand() => AddFrame(new byte[] { 16 });

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 17)
            {
                if (receivedFrame.Payload.Length >= 3)
                {
                    if (receivedFrame.Payload[1] == 0)
                    {
                        HasDaylightSavingTimeAdjusted = receivedFrame.Payload[2].ToBoolean();
                        CommandExecuted();
                    }
                    else
                        CommandExecuted((ResultCodes.RemoteActuatorResult)receivedFrame.Payload[1]);
                }
                else
                    CommandExecuted(ResultCodes.CommandResult.InvalidConfirmationStructure);
            }
        }

        #endregion
    }
}

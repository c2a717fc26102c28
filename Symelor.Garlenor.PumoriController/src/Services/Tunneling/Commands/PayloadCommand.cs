/*
 * Tunnels an actuator command through the tunneling service. The request is the SendPayload opcode
 * followed by the actuator command's payload, and the reply comes in two frames. A
 * TunnelingCommandState frame carries the tunnel result, and a failure there finishes the command.
 * On success the command waits for a ReceivedPayload frame, whose bytes go to the actuator command
 * before it finishes with the actuator result.
 */
using System;

using Symelor.Shared.Common.Extensions;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.ActuatorAccess.Commands;

namespace Symelor.Garlenor.PumoriController.Services.Tunneling.Commands
{
    [Serializable]
    internal class PayloadCommand : Command
    {
        protected override Service Service
        {
            get
            {
                return TunnelingService.Instance;
            }
        }

        internal IActuatorCommand ActuatorCommand
        {
            get; 
            private set;
        }

        #region Timeouts

        public override int? TimeoutCommand
        {
            get
            {
                // The whole-command timeout is the wrapped actuator command's own, or none when
                // there is no actuator command.
                return ActuatorCommand == null ? null : new int?(ActuatorCommand.Timeout);
            }
        }
        
        public override int TimeoutFrame
        {
            get
            {
                return ConfigurableValues.PumoriPayloadCommandTimeoutFrame;
            }
        }

        #endregion

        internal PayloadCommand(IActuatorCommand actuatorCommand)
        {
            ActuatorCommand = actuatorCommand;

            // A payload of n bytes becomes n + 1 bytes, with the opcode first.
            byte[] payload = new byte[1 + actuatorCommand.Payload.Length];
            payload[0] = (byte)TunnelingElementsOfProcedure.SendPayload;
            int offset = 1;
            actuatorCommand.Payload.ToByteArray(payload, ref offset);
            AddFrame(payload);

            TotalSteps = 1;
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length != 0)
            {
                if (receivedFrame.Payload[0] == (byte)TunnelingElementsOfProcedure.TunnelingCommandState)
                {
                    if (receivedFrame.Payload.Length >= 2)
                    {
                        if (receivedFrame.Payload[1] != (byte)TunnelingResult.Successful)
                        {
                            CommandExecuted((TunnelingResult)receivedFrame.Payload[1]);
                            return;
                        }
                        //wait for the payload confirmation
                    }
                    else
                    {
                        CommandExecuted(CommandResult.InvalidConfirmationStructure);
                        return;
                    }
                }
                else if (receivedFrame.Payload[0] == (byte)TunnelingElementsOfProcedure.ReceivedPayload)
                {
                    if (receivedFrame.Payload.Length >= 3)
                    {
                        int offset = 1;
                        // Copies everything after the opcode: for [ReceivedPayload, a, r, d1, d2]
                        // the actuator command receives [a, r, d1, d2], and r at index 2 is the
                        // actuator result.
                        var actuatorData = receivedFrame.Payload.ToByteArray(ref offset, receivedFrame.Payload.Length - 1);
                        ActuatorCommand.SetReceivedData(actuatorData);
                        if (receivedFrame.Payload[2] != (byte)ActuatorAccessResult.Successful)
                        {
                            CommandExecuted((ActuatorAccessResult)receivedFrame.Payload[2]);
                            return;
                        }
                    }
                    // Reached on actuator success, and also by a ReceivedPayload frame shorter
                    // than three bytes, which finishes without passing any data.
                    CommandExecuted();
                }
            }
        }
    }
}

/*
 * Asks the controller how many actuator, traceback and, where the firmware supports them, feedback
 * files belong to one key plan. The constructor queues one count request per kind, selected in
 * byte 3 as 0, 1 and 2. Whether the feedback request is added depends on the firmware version
 * known to ServiceManager at construction time. ValidFrameReceived pairs each count confirmation
 * with its request by arrival order, stores the count, and then either sends the next request or
 * ends the command.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;
using System;

namespace Symelor.Garlenor.PumoriController.Services.FileOverview.Commands
{
    [Serializable]
    internal class GetNumberOfElementsCommand : Command
    {
        /// <summary>
        /// Number of count confirmations received so far; the values 1, 2 and 3 select the
        /// actuator, traceback and feedback counts.
        /// </summary>
        private int CommandNumber { get; set; }
        private bool IsFeedbackFileSupported { get; set; }

        public ushort NumberOfActuatorFiles { get; set; }
        public ushort NumberOfTraceBackFiles { get; set; }
        public ushort NumberOfFeedbackFiles { get; set; }
        
        protected override Service Service => FileOverviewService.Instance;
               
        public override int TimeoutFrame => ConfigurableValues.PumoriGetNumberOfElementsCommandTimeoutFrame;
       
        internal ushort RequestedKeyPlanId { get; private set; }

        internal GetNumberOfElementsCommand(ushort requestedKeyPlanId)
        {
            // Fixed at construction, so the queued frames and the number of replies expected stay
            // in agreement even if the firmware version changes later.
            IsFeedbackFileSupported = SupportedFeatures.IsFeedbackFileSupported(ServiceManager.Instance.FirmwareVersion);
            RequestedKeyPlanId = requestedKeyPlanId;
            CommandNumber = 0;
            int index = 1;

            // Each request is [identifier, key plan id high byte, key plan id low byte, kind]; key
            // plan 5 for tracebacks gives [id, 00, 05, 01].
            byte[] commandData = new byte[]
                {
                    (byte)FileOverviewServiceRequestId.NumberOfElementsRequest,
                    0x00,
                    0x00,
                    0x00
                };

            index = 1;
            requestedKeyPlanId.ToByteArrayBigEndian(commandData, ref index);
            commandData[3] = 0x00;
            AddFrame(commandData);

            commandData = new byte[]
                {
                    (byte)FileOverviewServiceRequestId.NumberOfElementsRequest,
                    0x00,
                    0x00,
                    0x00
                };

            index = 1;
            requestedKeyPlanId.ToByteArrayBigEndian(commandData, ref index);
            commandData[3] = 0x01;
            AddFrame(commandData);

            // Expand command payload for optional query of number of feedback files.
            if (IsFeedbackFileSupported)
            {
                commandData = new byte[]
                {
                    (byte)FileOverviewServiceRequestId.NumberOfElementsRequest,
                    0x00,
                    0x00,
                    0x00
                };

                index = 1;
                requestedKeyPlanId.ToByteArrayBigEndian(commandData, ref index);
                commandData[3] = 0x02;
                AddFrame(commandData);
                // The step count matches the number of queued requests: three with feedback
                // support, two without.
                TotalSteps = 3;
            }
            else
            {
                TotalSteps = 2;
            }
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if(receivedFrame.Payload.Length != 0 
                && receivedFrame.Payload[0] == (byte)FileOverviewServiceConfirmationId.NumberOfElementsConfirmation)
            {
                // Confirmations are matched to requests only by arrival order, so the counter
                // advances on each count confirmation and on no other frame.
                CommandNumber++;

                if(receivedFrame.Payload.Length >= 4) //Payload = FileOverviewServiceConfirmationId, CommandResult, NumberOfElements (2 byte)
                {
                    // An error result in any reply ends the command with that result, and counts
                    // not yet received keep their previous values.
                    if(receivedFrame.Payload[1] == (byte)FileOverviewResult.NoError)
                    {
                        int index = 2;

                        ushort numberOfElements = receivedFrame.Payload.ToUInt16BigEndian(ref index);

                        // With feedback support, replies of 5, 2 and 1 give 5 actuator, 2
                        // traceback and 1 feedback files; without it, the second reply ends the
                        // command.
                        if (CommandNumber == 1)
                        {
                            NumberOfActuatorFiles = numberOfElements;
                            SendNextFrame();
                        }
                        if(CommandNumber == 2)
                        {
                            NumberOfTraceBackFiles = numberOfElements;
                            if (IsFeedbackFileSupported)
                            {
                                SendNextFrame();
                            }
                            else 
                            { 
                                CommandExecuted();
                            }
                        }
                        if (CommandNumber == 3)
                        {
                            NumberOfFeedbackFiles = numberOfElements;
                            CommandExecuted();
                        }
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

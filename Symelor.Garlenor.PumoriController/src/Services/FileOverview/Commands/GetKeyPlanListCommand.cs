/*
 * Reads the names and ids of all key plans from the controller. The constructor queues a one-byte
 * list request, and its confirmation carries the plan count. ValidFrameReceived then queues one
 * info request per plan index, sends them one at a time, and adds each parsed plan to KeyPlans.
 * This continues until the list reaches the count or an error result arrives.
 */
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.PumoriController.Services.FileOverview.Commands
{
    [Obsolete("This command does not support reading the SPC of a key plan info file (INFO.KPI).")]
    [Serializable]
    internal class GetKeyPlanListCommand : Command
    {
        protected override Service Service => FileOverviewService.Instance;

        internal ushort NumberOfKeyPlans { get; private set; }

        internal List<ProgrammerKeyPlan> KeyPlans { get; private set; }

        [Obsolete("This command does not support reading the SPC of a key plan info file (INFO.KPI).")]
        internal GetKeyPlanListCommand()
        {
            KeyPlans = new List<ProgrammerKeyPlan>();
            // The total step count is set only after the list confirmation has given the number of
            // plans.
            AddFrame(new byte[]

                {
                    (byte)FileOverviewServiceRequestId.KeyPlansListRequest
                }
            );
        }

        /// <summary>
        /// Reads the key plan id from bytes 4–5 big-endian and the zero-terminated name from byte 6
        /// in the active encoding; the remaining constructor arguments are fixed at 0 and true and
        /// are not read from the frame.
        /// </summary>
        private ProgrammerKeyPlanInternal GetKeyPlan(byte[] receivedPayload)
        {
            int index = 4;
            ushort keyPlanId = receivedPayload.ToUInt16BigEndian(ref index);
            string name = receivedPayload.ToAsciiStringZeroTerminated(ActiveStringEncoding, ref index);

            return new ProgrammerKeyPlanInternal(name, keyPlanId, 0, true);
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length != 0)
            {
                if (receivedFrame.Payload[0] == (byte)FileOverviewServiceConfirmationId.KeyPlansListConfirmation)
                {
                    if(receivedFrame.Payload.Length >= 4) //Payload = FileOverviewServiceConfirmationId (1 byte), CommandResult (1 byte), NumberOfKeyPlans (2 byte)
                    {
                        if (receivedFrame.Payload[1] == (byte)FileOverviewResult.NoError)
                        {
                            int index = 2;

                            NumberOfKeyPlans = receivedFrame.Payload.ToUInt16BigEndian(ref index);

                            // One step for the list plus one per plan: two plans give TotalSteps 3
                            // and requests for indices 0 and 1, each built as [id, index high
                            // byte, index low byte].
                            TotalSteps = 1 + NumberOfKeyPlans;

                            if (NumberOfKeyPlans > 0)
                            {
                                for (ushort i = 0; i < NumberOfKeyPlans; i++)
                                {
                                    byte[] commandData
                                        = new byte[]
                                        {
                                            (byte)FileOverviewServiceRequestId.KeyPlanInfoRequest,
                                            0x00,
                                            0x00
                                        };

                                    index = 1;
                                    i.ToByteArrayBigEndian(commandData, ref index);

                                    AddFrame(commandData);
                                }

                                // Only the first queued info request is sent here; each later one
                                // is sent after the previous info confirmation.
                                SendNextFrame();
                            }
                            else
                            {
                                // With no plans, the command ends at once with an empty list.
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
                else if (receivedFrame.Payload[0] == (byte)FileOverviewServiceConfirmationId.KeyPlanInfoConfirmation)
                {
                    if(receivedFrame.Payload.Length >= 7) // Payload = FileOverviewServiceConfirmationId, Reserved (1 byte), KeyPlanId(2 byte), CommandResult, Name (min: 1 byte 0x00)
                    {
                        // The info reply's result is in byte 3; an error ends the whole command
                        // without this handler sending the remaining requests.
                        if (receivedFrame.Payload[3] == (byte)FileOverviewResult.NoError)
                        {
                            KeyPlans.Add((ProgrammerKeyPlan)GetKeyPlan(receivedFrame.Payload));

                            if (KeyPlans.Count < NumberOfKeyPlans)
                            {
                                SendNextFrame();
                            }
                            else
                            {
                                CommandExecuted();
                            }
                        }
                        else
                        {
                            CommandExecuted((FileOverviewResult)receivedFrame.Payload[3]);
                        }
                    }
                    else
                    {
                        // A too-short info reply is reported as an invalid indication structure,
                        // while a too-short list reply is reported as an invalid confirmation
                        // structure.
                        CommandExecuted(CommandResult.InvalidIndicationStructure);
                    }
                }
            }
        }
    }
}

/*
 * Lists the parameters the pump offers, building one ParameterInfo per parameter from the pump's
 * replies. The constructor queues a single 0x04 request. The 0x05 confirmation gives a big-endian
 * count, after which one 0x06 request per index is queued and the requests are sent one at a time.
 * Each 0x07 reply adds one entry to ParameterInfos and triggers the next send until the list holds
 * the announced count. A nonzero status byte in either reply ends the command with that byte cast
 * to ParameterResult, and a too-short reply ends it with InvalidConfirmationStructure.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.PumoriController.Services.Parameter.Commands
{
    [Serializable]
    class GetParameterInfoCommand : Command
    {
        /// <summary>
        /// So viele Parameter sind weiter in der Pumpe vorhanden und sollen hiermit angefordert werden.
        /// </summary>
        private ushort NumberOfAvailableParameters { get; set; }

        /// <summary>
        /// Ties the command to the parameter service singleton, whose first access registers that
        /// service with the ServiceManager under SAPI 25.
        /// </summary>
        protected override Service Service => ParameterService.Instance;

        /// <summary>
        /// Filled in the order the replies arrive; its Count is also what tells the command that
        /// the last data reply has come in.
        /// </summary>
        internal List<ParameterInfo> ParameterInfos { get; private set; }

        internal GetParameterInfoCommand()
        {
            ParameterInfos = new List<ParameterInfo>();

            this.AddFrame(new byte[] { 0x04 });
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            // An empty payload, or one whose first byte is neither 0x05 nor 0x07, is ignored and
            // leaves the command waiting.
            if (receivedFrame.Payload.Length > 0)
            {

                if (receivedFrame.Payload[0] == 0x05) // GetParameterManagementConfirmation
                {
                    // The confirmation layout read here is opcode, status at offset 1, then a
                    // two-byte count at offsets 2 and 3.
                    if (receivedFrame.Payload.Length >= 4)
                    {
                        if (receivedFrame.Payload[1] == 0x00)
                        {
                            int index = 2;
                            // Example: the payload 05 00 00 03 gives 3 parameters and TotalSteps
                            // of 4.
                            this.NumberOfAvailableParameters = receivedFrame.Payload.ToUInt16BigEndian(ref index);

                            // TotalSteps setzen auf 1 (für ManagementConfirmation) + Anzahl der DataFrames
                            this.TotalSteps = 1 + this.NumberOfAvailableParameters;

                            if (this.NumberOfAvailableParameters > 0)
                            {
                                // Anfragen von allen in dieser Integrierten enthaltenen Parametern
                                for (UInt16 i = 0; i < this.NumberOfAvailableParameters; i++)
                                {
                                    // Each request is opcode 0x06 followed by the zero-based index
                                    // in big-endian, so index 2 gives 06 00 02.
                                    byte[] dataRequestFrame = new byte[3];
                                    dataRequestFrame[0] = 0x06;

                                    index = 1;
                                    i.ToByteArrayBigEndian(dataRequestFrame, ref index);

                                    this.AddFrame(dataRequestFrame);
                                }

                                // Senden der nächsten Abfrage
                                this.SendNextFrame();
                            }
                            else
                            {
                                // Kein Parameter, also Command beenden.
                                this.CommandExecuted();
                            }
                        }
                        else
                        {
                            this.CommandExecuted((ParameterResult)receivedFrame.Payload[1]);
                        }
                    }
                    else
                    {
                        this.CommandExecuted(CommandResult.InvalidConfirmationStructure);
                    }
                }

                else if (receivedFrame.Payload[0] == 0x07)  // GetParameterDataConfirmation
                {
                    // Reads status at offset 3, interface type at 4, the ID at 5..6 and a
                    // zero-terminated name from 7; offsets 1 and 2 are not read here.
                    if (receivedFrame.Payload.Length >= 8)
                    {
                        if (receivedFrame.Payload[3] == 0x00)
                        {
                            // ParameterID
                            int index = 5;
                            UInt16 parameterId = receivedFrame.Payload.ToUInt16BigEndian(ref index);

                            // ParameterName
                            string parameterName = receivedFrame.Payload.ToAsciiStringZeroTerminated(this.ActiveStringEncoding, ref index);

                            // Create ParameterInfo
                            this.ParameterInfos.Add(new ParameterInfo((InterfaceType)receivedFrame.Payload[4], (ParameterId)parameterId, parameterName));

                            // Completion depends on how many entries have been collected, not on
                            // any index carried in the reply.
                            if ((ParameterInfos.Count) < this.NumberOfAvailableParameters)
                            {
                                this.SendNextFrame();
                            }
                            else
                            {
                                this.CommandExecuted();
                            }
                        }
                        else
                        {
                            this.CommandExecuted((ParameterResult)receivedFrame.Payload[3]);
                        }
                    }
                    else
                    {
                        this.CommandExecuted(CommandResult.InvalidConfirmationStructure);
                    }
                }
            }
        }
    }
}

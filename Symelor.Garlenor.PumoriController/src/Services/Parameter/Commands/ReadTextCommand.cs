/*
 * Reads a text resource by ID from the pump and returns it as a list of strings. The constructor
 * queues a 0x04 request carrying the text ID. The 0x05 confirmation announces how many data frames
 * follow, and one 0x06 request per frame index is then queued and sent one by one. Each 0x07 reply
 * has its bytes from offset 4 appended to ReceivedTextBytes. When the reply's frame number reaches
 * the last index, the buffer is split at zero bytes into TextList. A nonzero status ends the
 * command with that byte as a TextResourcesResult.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using Symelor.Garlenor.PumoriController.Services.TextResources;
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.PumoriController.Services.Parameter.Commands
{
    [Serializable]
    class ReadTextCommand : Command
    {
        private ushort NumberOfAvailableFrames { get; set; }

        /// <summary>
        /// Grows by one reply's text bytes at a time; it starts empty so the first append copies
        /// nothing old.
        /// </summary>
        private byte[] ReceivedTextBytes { get; set; }

        /// <summary>
        /// Frames are routed through the text resources service singleton, which is registered
        /// under SAPI 24.
        /// </summary>
        protected override Service Service => TextResourcesService.Instance;

        internal ushort TextId { get; private set; }

        internal List<string> TextList { get; private set; }

        internal ReadTextCommand(ushort textId)
        {
            TextId = textId;
            TextList = new List<string>();
            ReceivedTextBytes = new byte[0];

            byte[] requestFrame = new byte[3];
            requestFrame[0] = 0x04;

            int index = 1;
            // The ID goes in big-endian at bytes 1..2, so text ID 0x0102 gives the request 04 01
            // 02.
            textId.ToByteArrayBigEndian(requestFrame, ref index);

            this.AddFrame(requestFrame);
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0)
            {
                if (receivedFrame.Payload[0] == 0x05)
                {
                    if (receivedFrame.Payload.Length >= 4)
                    {
                        if (receivedFrame.Payload[1] == 0x00)
                        {
                            int index = 2;
                            NumberOfAvailableFrames = receivedFrame.Payload.ToUInt16BigEndian(ref index);
                            // One step for the confirmation plus one per data frame, so 3 frames
                            // give 4 steps.
                            TotalSteps = NumberOfAvailableFrames + 1;
                            // With zero frames nothing more is requested, and TextList stays empty
                            // when the command completes.
                            if (NumberOfAvailableFrames > 0)
                            {
                                for (UInt16 i = 0; i < NumberOfAvailableFrames; i++)
                                {
                                    byte[] dataRequestFrame = new byte[3];
                                    dataRequestFrame[0] = 0x06;

                                    index = 1;
                                    i.ToByteArrayBigEndian(dataRequestFrame, ref index);
                                    AddFrame(dataRequestFrame);
                                }

                                SendNextFrame();
                            }
                            else
                            {
                                CommandExecuted();
                            }
                        }
                        else
                        {
                            CommandExecuted((TextResourcesResult)receivedFrame.Payload[1]);
                        }
                    }
                    else
                    {
                        CommandExecuted(CommandResult.InvalidConfirmationStructure);
                    }
                }
                else if (receivedFrame.Payload[0] == 0x07)
                {
                    // The data reply layout read here is opcode, frame number at 1..2, status at
                    // 3, and text bytes from 4 to the end.
                    if (receivedFrame.Payload.Length >= 5)
                    {
                        if (receivedFrame.Payload[3] == 0x00)
                        {
                            int index = 1;
                            UInt16 receivedFrameNr = receivedFrame.Payload.ToUInt16BigEndian(ref index);

                            // Textbytes an den bisher empfangenen Text anhängen
                            byte[] tmpArray = new byte[ReceivedTextBytes.Length + receivedFrame.Payload.Length - 4];
                            // Builds a new array holding the old bytes followed by this payload
                            // minus its four header bytes; for example, 10 stored bytes and a
                            // 9-byte payload give 15.
                            Array.Copy(ReceivedTextBytes, 0, tmpArray, 0, ReceivedTextBytes.Length);
                            Array.Copy(receivedFrame.Payload, 4, tmpArray, ReceivedTextBytes.Length, receivedFrame.Payload.Length - 4);
                            ReceivedTextBytes = tmpArray;

                            // The frame number comes from the reply, so with 3 announced frames
                            // the reply numbered 2 is taken as the last one.
                            if (receivedFrameNr < NumberOfAvailableFrames - 1)
                            {
                                SendNextFrame();
                            }
                            else
                            {
                                // Bytearray in eine Liste von Strings umwandeln
                                index = 0;
                                // Splits the buffer into consecutive zero-terminated strings
                                // decoded with the service manager's active encoding; the loop
                                // relies on each call moving index forward.
                                while (index < ReceivedTextBytes.Length)
                                {
                                    TextList.Add(ReceivedTextBytes.ToAsciiStringZeroTerminated(ServiceManager.Instance.ActiveStringEncoding, ref index));
                                }
                                CommandExecuted();
                            }
                        }
                        else
                        {
                            CommandExecuted((TextResourcesResult)receivedFrame.Payload[3]);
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
}

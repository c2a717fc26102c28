/*
 * Writes a list of texts under one text ID to the pump through the text resources service. The
 * constructor packs the texts, each followed by a zero byte, into blocks that fit the
 * communication buffer minus a three-byte header. It splits each block into frames with
 * Frame.CreatePackets, stamps each frame with opcode 0x02 and a running big-endian block counter,
 * and queues a 0x00 management frame ahead of them. The 0x01 confirmation starts the data frames,
 * and each 0x03 reply sends the next one until the reply's block number reaches the last index.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.PumoriController.Services.TextResources.Commands
{
    [Serializable]
    class WriteTextCommand : Command
    {
        private ushort NumberOfDataFrames { get; set; }

        protected override Service Service => TextResourcesService.Instance;

        internal ushort TextId { get; private set; }

        internal WriteTextCommand(ushort textId, IEnumerable<List<byte>> textArray)
        {
            TextId = textId;


            // Aufteilung der Liste der Texte in die einzelnen Blöcke der Datenframes
            List<List<byte>> packetizedTextBytes = new List<List<byte>>();

            int packetIndex = 0;
            packetizedTextBytes.Add(new List<byte>());

            int currentPacketSize;
            int totalPacketSize = 0;

            int headerSize = 3;
            // The room left for text bytes in each block; a buffer of 64 leaves 61.
            int maxPacketSize = CommunicationManager.Instance.MaxBufferSize - headerSize;

            foreach (List<byte> currentByteList in textArray)
            {
                // Counts the terminating zero byte as well, so a 5-byte text needs 6.
                currentPacketSize = currentByteList.Count + 1;
                totalPacketSize += currentPacketSize;
                // With room for 61, texts of 30 and 29 bytes take 31 and 30, a total of 61, so
                // both share a block; a further 10-byte text pushes the total to 72 and starts a
                // new block.
                if (totalPacketSize <= maxPacketSize)
                {
                    packetizedTextBytes[packetIndex].AddRange(currentByteList);
                    packetizedTextBytes[packetIndex].Add(0x00);  // '\0' after each text
                }
                else
                {
                    // The running total restarts with the text that did not fit, so in the example
                    // above it becomes 11; a text longer than the room is handed to CreatePackets
                    // as a block of its own.
                    totalPacketSize = currentPacketSize;
                    packetizedTextBytes.Add(new List<byte>());
                    packetIndex++;
                    packetizedTextBytes[packetIndex].AddRange(currentByteList);
                    packetizedTextBytes[packetIndex].Add(0x00); // '\0' after each text
                }
            }

            // Aufteilung der einzelnen Blöcke in Frames     
            List<byte[]> dataFrames = new List<byte[]>();

            foreach (var u in packetizedTextBytes)
            {
                // The first three bytes of each returned frame are overwritten below with the
                // opcode and block counter, which matches the header size of 3 passed here.
                dataFrames.AddRange(Frame.CreatePackets(u.ToArray(), 3, CommunicationManager.Instance.MaxBufferSize));
            }
            // Frames are counted over all blocks, so the counter runs across block boundaries;
            // blocks giving 2 frames and 1 frame are numbered 0, 1 and 2.
            NumberOfDataFrames = (ushort)dataFrames.Count;

            // One step for the management confirmation plus one per data frame.
            TotalSteps = 1 + NumberOfDataFrames;

            // Blockzähler zu den Datenframes hinzufügen
            UInt16 blockCount = 0;
            int index;
            foreach (byte[] dataFrame in dataFrames)
            {
                index = 1;
                dataFrame[0] = 0x02;
                blockCount.ToByteArrayBigEndian(dataFrame, ref index);
                blockCount++;
            }

            // Management-Frame
            byte[] managementFrame = new byte[2 + 2 + 1]; // textId + NumberOfDataFrames + ControlOctett

            // The management frame is opcode 0x00, the text ID at bytes 1..2 and the data frame
            // count at 3..4, both big-endian; text ID 7 with 3 frames gives 00 00 07 00 03.
            managementFrame[0] = 0x00;
            index = 1;
            textId.ToByteArrayBigEndian(managementFrame, ref index);
            ((UInt16)dataFrames.Count).ToByteArrayBigEndian(managementFrame, ref index);

            // Queued first so it goes out before any data frame; the data frames follow in counter
            // order, one per reply.
            AddFrame(managementFrame);

            foreach (byte[] dataFrame in dataFrames)
            {
                AddFrame(dataFrame);
            }
        }

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0)
            {
                if (receivedFrame.Payload[0] == 0x01)
                {
                    if (receivedFrame.Payload.Length >= 2)
                    {
                        if (receivedFrame.Payload[1] == 0x00)
                        {

                            // With no data frames, the successful confirmation alone completes the
                            // write.
                            if (NumberOfDataFrames > 0)
                            {
                                SendNextFrame();
                            }
                            else //No Data-Frames are sent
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
                else if (receivedFrame.Payload[0] == 0x03)
                {
                    // The data reply layout read here is opcode, block number at 1..2, and status
                    // at 3.
                    if (receivedFrame.Payload.Length >= 4)
                    {
                        if (receivedFrame.Payload[3] == 0x00)
                        {
                            int index = 1;
                            // The block number echoed by the pump decides the end, so with 3 data
                            // frames the reply numbered 2 finishes the command.
                            if (receivedFrame.Payload.ToUInt16BigEndian(ref index) < NumberOfDataFrames - 1)
                            {
                                SendNextFrame();
                            }
                            else //Last DataFrame is sent
                            {
                                CommandExecuted(CommandResult.Successful);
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

/*
 * Uploads an image under a numeric identifier. The constructor queues a five-byte 0x00 header
 * carrying the id and the data length, both as big-endian 16-bit values, followed by data packets
 * whose first byte is set to 0x02. Each 0x01 or 0x03 reply with a zero status sends the next
 * queued frame. The command completes once all frames have gone out.
 */
using System;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.ImageResources.Commands
{
    [Serializable]
    internal class WriteImageCommand : Command
    {
        #region Properties

        protected override Service Service => ImageResourcesService.Instance;

        internal ushort ImageId { get; private set; }

        internal byte[] ImageByteArray { get; private set; }

        #endregion

        internal WriteImageCommand(ushort imageId, byte[] imageByteArray)
        {
            ImageId = imageId;
            ImageByteArray = imageByteArray;

            // Holds the code, two id bytes and two length bytes: id 7 with 300 bytes of data gives
            // 00 00 07 01 2C.
            Byte[] firstFrameArray = new byte[5];
            firstFrameArray[0] = 0x00;

            int i = 1;
            imageId.ToByteArrayBigEndian(firstFrameArray, ref i);
            ((ushort)imageByteArray.Length).ToByteArrayBigEndian(firstFrameArray, ref i);

            AddFrame(firstFrameArray);

            // Each packet reserves one leading byte for the 0x02 code and carries no index, so the
            // packets depend on being sent in order.
            foreach (Byte[] packet in Frame.CreatePackets(imageByteArray, sizeof(byte), CommunicationManager.Instance.MaxBufferSize))
            {
                packet[0] = 0x02;
                AddFrame(packet);
            }

            TotalSteps = Frames.Count;
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0 && (receivedFrame.Payload[0] == 0x01 || receivedFrame.Payload[0] == 0x03))
            {
                if (receivedFrame.Payload.Length >= 2)
                {
                    if (receivedFrame.Payload[1] == 0)
                    {
                        // With a header and 3 packets, Frames.Count is 4, and the reply after the
                        // fourth frame completes the command.
                        if (NextFrameIndex < Frames.Count)
                            SendNextFrame();
                        else
                            CommandExecuted();
                    }
                    else
                        CommandExecuted((ResultCodes.FileSystemResult)receivedFrame.Payload[1]);
                }
                else
                    CommandExecuted(ResultCodes.CommandResult.InvalidConfirmationStructure);
            }
        }

        #endregion
    }
}

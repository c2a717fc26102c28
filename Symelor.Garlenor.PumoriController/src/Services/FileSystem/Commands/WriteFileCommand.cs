/*
 * Writes a file to the device in fragments. The constructor splits the data into packets and
 * stamps each with code 0x12 and its big-endian index. It queues them behind a 0x10 header frame
 * that announces the packet count and the zero-terminated name. A zero-status 0x11 reply releases
 * the first packet, and each 0x13 acknowledgement releases the next until the last index is
 * confirmed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Symelor.Shared.Diagnostics;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem.Commands
{
    [Serializable]
    internal class WriteFileCommand : Command
    {
        /// <summary>
        /// Name of file to open or create. If path separators won't be used, the current working directory
        /// will be set on the Pumori drive.
        /// </summary>
        internal string FileName { get; private set; }
        /// <summary>
        /// The packet count written into the header frame; it is zero when no data was given.
        /// </summary>
        private ushort NumberOfDataFrames { get; set; }

        protected override Service Service => FileSystemService.Instance;

        /// <summary>
        /// Set only by the header constructor, after the name constructor has built every frame.
        /// </summary>
        internal ProgrammerFileHeader HeaderFile { get; private set; }

        internal WriteFileCommand(ProgrammerFileHeader headerFile, byte[] fileData)
            : this(headerFile.FileName, fileData)
        {
            HeaderFile = headerFile;
        }

        /// <param name="fileName">Name of file to open or create. If path separators won't be used, the current working directory will be set on the Pumori drive.</param>
        internal WriteFileCommand(string fileName, byte[] fileData)
        {
            if (Logger.IsOn)
                Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.DEBUG, $"WriteFileCommand -> {fileName}");

            FileName = fileName;

            List<byte[]> dataFrameList = new List<byte[]>();

            // Null or empty data produces no packets, so only the header frame is sent and the
            // 0x11 reply completes the command.
            if (fileData != null && fileData.Length > 0)
            {
                // Each packet reserves three leading bytes, which the loop below fills with the
                // code and the index.
                dataFrameList = Frame.CreatePackets(fileData, sizeof(byte) * 3, CommunicationManager.Instance.MaxBufferSize);   // Number of available frames is calculated internally
                NumberOfDataFrames = (UInt16)dataFrameList.Count;

                for (ushort j = 0; j < dataFrameList.Count; j++)
                {
                    // For example, packet 1 begins 12 00 01.
                    dataFrameList[j][0] = 0x12;

                    int i = 1;
                    j.ToByteArrayBigEndian(dataFrameList[j], ref i);
                }
            }

            // Holds the code, two count bytes, the name and its terminator: "a.bin" with 2 packets
            // gives 9 bytes, 10 00 02 followed by the name.
            byte[] headerFrame = new byte[4 + FileName.Length];
            headerFrame[0] = 0x10;

            int k = 1;
            NumberOfDataFrames.ToByteArrayBigEndian(headerFrame, ref k);
            FileName.ToAsciiByteArrayZeroTerminated(ActiveStringEncoding, headerFrame, ref k);

            AddFrame(headerFrame);
            foreach (var f in dataFrameList)
            {
                AddFrame(f);
            }

            // The header frame comes first, then the packets in index order, with one step per
            // frame.
            TotalSteps = Frames.Count;
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0)
            {
                if (receivedFrame.Payload[0] == 0x11)
                {
                    if (receivedFrame.Payload.Length >= 2)
                    {
                        if (receivedFrame.Payload[1] == 0)
                        {
                            if (NumberOfDataFrames == 0)
                                CommandExecuted();
                            else
                                SendNextFrame();
                        }
                        else
                            CommandExecuted((ResultCodes.FileSystemResult)receivedFrame.Payload[1]);
                    }
                    else
                        CommandExecuted(ResultCodes.CommandResult.InvalidConfirmationStructure);
                }
                else if (receivedFrame.Payload[0] == 0x13)
                {
                    if (receivedFrame.Payload.Length >= 4)
                    {
                        if (receivedFrame.Payload[3] == 0)
                        {
                            int i = 1;
                            // Bytes 1–2 echo the index of the packet just acknowledged.
                            uint framesReceived = (uint)receivedFrame.Payload.ToUInt16BigEndian(ref i);

                            // With 3 packets, acknowledgements for indexes 0 and 1 send the next
                            // packet, and index 2 completes the command.
                            if (framesReceived < NumberOfDataFrames - 1)
                                SendNextFrame();
                            else
                                CommandExecuted(ResultCodes.CommandResult.Successful);
                        }
                        else
                            CommandExecuted((ResultCodes.FileSystemResult)receivedFrame.Payload[3]);
                    }
                    else
                        CommandExecuted(ResultCodes.CommandResult.InvalidConfirmationStructure);
                }
            }
        }

        #endregion

        public override string ToString()
        {
            return $"WriteFileCommand => File name: {FileName}";
        }
    }
}

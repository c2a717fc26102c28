/*
 * Reads a whole file from the device in fragments. The 0x14 request carries the zero-terminated
 * file name. The 0x15 reply gives a status and the number of fragments, after which one 0x16
 * request per fragment, holding its big-endian index, is queued and sent one at a time. Each 0x17
 * reply contributes the bytes after its four-byte header. Once every announced fragment has
 * arrived, they are joined in arrival order into FileData.
 */
using System;
using System.Collections.Generic;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem.Commands
{
    [Serializable]
    internal class ReadFileCommand : Command
    {
        #region Properties

        protected override Service Service => FileSystemService.Instance;

        internal string FileName { get; private set; }

        /// <summary>
        /// After reading the file, contains the data of the file
        /// </summary>
        internal byte[] FileData { get; private set; }

        /// <summary>
        /// The fragment count from the 0x15 reply bounds the request loop and decides when the last
        /// fragment has come.
        /// </summary>
        private ushort NumberOfAvailableFrames { get; set; }
        /// <summary>
        /// Fragments are held here until the last one arrives, then concatenated.
        /// </summary>
        private List<byte[]> FileFractionData { get; set; }

        #endregion
        
        /// <summary>
        /// Reads the 'fileName' from the Pumori flash drive.
        /// </summary>
        /// <param name="fileName">Name of file to read. If path separators won't be used, the current working directory on the Pumori drive will be set.</param>
        internal ReadFileCommand(string fileName)
        {
            // TotalSteps is set only when the 0x15 reply announces the fragment count.
            FileName = fileName;
            FileFractionData = new List<byte[]>();

            // One byte for 0x14, one per name character and one for the terminator.
            byte[] frame = new byte[2 + FileName.Length];
            frame[0] = 0x14;

            int i = 1;
            FileName.ToAsciiByteArrayZeroTerminated(ActiveStringEncoding, frame, ref i);

            AddFrame(frame);
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0)
            {
                if (receivedFrame.Payload[0] == 0x15)
                {
                    if (receivedFrame.Payload.Length >= 4)
                    {
                        if (receivedFrame.Payload[1] == 0)
                        {
                            int i = 2;
                            NumberOfAvailableFrames = receivedFrame.Payload.ToUInt16BigEndian(ref i);
                            // One step for the opening exchange plus one per fragment: 5 fragments
                            // give 6 steps.
                            TotalSteps = 1 + NumberOfAvailableFrames;

                            // With zero fragments the command completes at once and FileData is
                            // never assigned.
                            if (NumberOfAvailableFrames > 0)
                            {
                                for (ushort w = 0; w < NumberOfAvailableFrames; w++)
                                {
                                    byte[] frame = new byte[3];
                                    frame[0] = 0x16;

                                    i = 1;
                                    w.ToByteArrayBigEndian(frame, ref i);

                                    AddFrame(frame);
                                }

                                // Further 0x16 requests are sent one per 0x17 reply, so only one
                                // request is outstanding at a time.
                                SendNextFrame();
                            }
                            else
                                CommandExecuted();
                        }
                        else
                            CommandExecuted((ResultCodes.FileSystemResult)receivedFrame.Payload[1]);
                    }
                    else
                        CommandExecuted(ResultCodes.CommandResult.InvalidConfirmationStructure);
                }
                else if (receivedFrame.Payload[0] == 0x17)
                {
                    // Four header bytes (code, two index bytes, status) plus at least one data
                    // byte.
                    if (receivedFrame.Payload.Length >= 5)
                    {
                        if (receivedFrame.Payload[3] == 0)
                        {
                            // Everything after byte 3 is file data: a 260-byte reply yields a
                            // 256-byte fragment.
                            byte[] fileFraction = new byte[receivedFrame.Payload.Length - 4];
                            Array.Copy(receivedFrame.Payload, 4, fileFraction, 0, receivedFrame.Payload.Length - 4);

                            FileFractionData.Add(fileFraction);

                            // The reply's index bytes are not checked, so fragments are ordered as
                            // they arrive.
                            if (FileFractionData.Count < NumberOfAvailableFrames)
                                SendNextFrame();
                            else
                            {
                                // Cat files
                                int len = 0;
                                // The first pass sums the lengths so the buffer is sized once:
                                // fragments of 256, 256 and 40 bytes give 552.
                                foreach (var r in FileFractionData)
                                {
                                    len += r.Length;
                                }

                                FileData = new byte[len];

                                int pointer = 0;
                                foreach (var r in FileFractionData)
                                {
                                    // The second pass copies each fragment at the running offset,
                                    // which in that example is 0, 256 and then 512.
                                    r.CopyTo(FileData, pointer);
                                    pointer += r.Length;
                                }

                                CommandExecuted();
                            }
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
    }
}

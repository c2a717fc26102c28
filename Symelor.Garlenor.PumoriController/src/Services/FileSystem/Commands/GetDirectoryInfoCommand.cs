/*
 * Lists the device's current directory over a variable number of round trips. The single 0x04
 * request is answered by a 0x05 reply that carries a status, the entry count and the full
 * directory path. For each entry a 0x06 request holding its index is then queued, and the first is
 * sent. Every 0x07 reply is parsed into a FileOrDirectoryInfo and triggers the next request until
 * the list holds as many entries as announced. TotalSteps is unknown until the first reply, so it
 * is set there.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Common.Extensions;

using ResultCodes = Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem.Commands
{
    [Serializable]
    internal class GetDirectoryInfoCommand : Command
    {
        #region Properties

        protected override Service Service => FileSystemService.Instance;

        internal string CurrentDirectoryName { get; private set; }       //Only directory name, no path

        internal string CurrentFullDirectoryName { get; private set; }   //Including path

        internal List<FileOrDirectoryInfo> FilesAndDirectories { get; private set; }

        /// <summary>
        /// The entry count from the first reply decides how many per-entry requests are queued and
        /// when the list is complete.
        /// </summary>
        private ushort NumberOfFilesAndDirectories { get; set; }

        #endregion

        internal GetDirectoryInfoCommand()
        {
            FilesAndDirectories = new List<FileOrDirectoryInfo>();

            AddFrame(new byte[] { 0x04 });
        }

        #region Overridden methods

        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length > 0)
            {
                if (receivedFrame.Payload[0] == 0x05)
                {
                    if (receivedFrame.Payload.Length >= 5)
                    {
                        if (receivedFrame.Payload[1] == 0)
                        {
                            int i = 2;
                            NumberOfFilesAndDirectories = receivedFrame.Payload.ToUInt16BigEndian(ref i);
                            // One step for the summary exchange plus one per entry: 3 entries give
                            // 4 steps.
                            TotalSteps = 1 + NumberOfFilesAndDirectories;

                            try
                            {
                                // The path starts at byte 4, after the code, the status and the
                                // two-byte count.
                                CurrentFullDirectoryName = receivedFrame.Payload.ToAsciiStringZeroTerminated(ActiveStringEncoding, ref i);
                                string[] fileComponents = CurrentFullDirectoryName.Split('/');
                                // The last slash-separated part is the bare name: "/data/logs"
                                // gives "logs", and a path without slashes is kept whole.
                                CurrentDirectoryName = fileComponents[fileComponents.Length - 1];
                            }
                            catch (Exception ex)
                            {
                                // If reading the path throws, both names get this text, the error
                                // is logged when logging is on, and the listing continues.
                                CurrentFullDirectoryName = "Directory name not zero terminated";
                                CurrentDirectoryName = "Directory name not zero terminated";

                                if (Logger.IsOn)
                                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                            }

                            if (NumberOfFilesAndDirectories > 0)
                            {
                                // Each request carries code 0x06 and the entry's index as
                                // big-endian bytes 1–2, so entry 2 becomes 06 00 02.
                                for (ushort j = 0; j < NumberOfFilesAndDirectories; j++)
                                {
                                    byte[] frame = new byte[3];
                                    frame[0] = 0x06;

                                    i = 1;
                                    j.ToByteArrayBigEndian(frame, ref i);

                                    AddFrame(frame);
                                }

                                // Only the first queued request goes out now; the later ones are
                                // sent one per 0x07 reply.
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
                else if (receivedFrame.Payload[0] == 0x07)
                {
                    // Fourteen bytes cover every fixed field FileOrDirectoryInfo reads, up to the
                    // first byte of the name.
                    if (receivedFrame.Payload.Length >= 14)
                    {
                        // The per-entry status sits in byte 3; the index in bytes 1–2 is not
                        // compared with the request.
                        if (receivedFrame.Payload[3] == 0)
                        {
                            FilesAndDirectories.Add(new FileOrDirectoryInfo(receivedFrame.Payload));

                            // Entries are appended in arrival order, and the command finishes once
                            // the count reaches the announced total.
                            if (FilesAndDirectories.Count < NumberOfFilesAndDirectories)
                                SendNextFrame();
                            else
                                CommandExecuted();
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
            // Produces one line per collected entry, each ending in a newline; with no entries the
            // result is an empty string.
            string ret = string.Empty;
            if (FilesAndDirectories != null)
            {
                foreach (FileOrDirectoryInfo info in FilesAndDirectories)
                    ret += info.ToString() + "\n";
            }

            return ret;
        }
    }
}

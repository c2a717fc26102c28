/*
 * Reads three memory areas of an actuator and saves them, encrypted, in a zip archive. The
 * constructor queues a fixed prelude: open the tunnel, then read the security level, firmware
 * version, internal, external and fabrication memory sizes, and maximum frame length.
 * CommandExecuted interprets each reply by its position in the run. When the frame length arrives,
 * it appends chunked dump commands for each area plus a closing tunnel command, so the command
 * list grows while the task runs. Dump data is gathered in per-area byte lists, and TaskExecuted
 * writes the archive only on success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Symelor.Shared.Diagnostics;

using Symelor.Garlenor.PumoriController.Misc;
using Symelor.Garlenor.PumoriController.ActuatorAccess.Commands;
using Symelor.Garlenor.PumoriController.Services.Tunneling.Commands;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.Services.Tunneling;

namespace Symelor.Garlenor.PumoriController.Tasks.ActuatorAccess
{
    public class DumpActuatorTask : Task
    {
        #region Properties

        private int NoOfExecutedCommands
        {
            get; set;
        }

        private string FirmwareVersion
        { 
            get; set;
        }

        private uint InternalMemorySize
        {
            get; set;
        }

        private uint ExternalMemorySize
        {
            get; set;
        }

        private uint FabricationMemorySize
        {
            get; set;
        }

        /// <summary>
        /// Created just before that area's dump commands are queued; each dump reply's data is
        /// appended in completion order.
        /// </summary>
        private List<byte> InternalMemory 
        { 
            get; set; 
        }

        private List<byte> ExternalMemory
        {
            get; set;
        }

        private List<byte> FabricationMemory
        {
            get; set;
        }
        public string FullFileName 
        { 
            get; 
            private set; 
        }

        #endregion

        public DumpActuatorTask(string fullFileName)
        {
            FullFileName = fullFileName;

            AddCommand(new TunnelCommand(true));
            AddCommand(new PayloadCommand(new InfoCommand(ActuatorInfoType.SecurityLevel)));
            AddCommand(new PayloadCommand(new InfoCommand(ActuatorInfoType.FirmwareVersion)));
            AddCommand(new PayloadCommand(new InfoCommand(ActuatorInfoType.InternalMemorySize)));
            AddCommand(new PayloadCommand(new InfoCommand(ActuatorInfoType.ExternalMemorySize)));
            AddCommand(new PayloadCommand(new InfoCommand(ActuatorInfoType.FabricationMemorySize)));
            AddCommand(new PayloadCommand(new GetFrameLengthCommand()));

            NoOfExecutedCommands = 0;
            // The step count is unknown until the frame-length reply lets the dump commands be
            // counted.
            TotalSteps = -1;
        }

        /// <summary>
        /// Splits memorySize into chunks of maxFrameLength − 4, one dump command per chunk at
        /// consecutive addresses. E.g. size 100 with frame length 36 gives (0,32), (32,32),
        /// (64,32), (96,4), so numberOfCommands is 4.
        /// </summary>
        private void CreateActuatorDumpCommands(MemoryType memoryType, uint memorySize, byte maxFrameLength, out int numberOfCommands)
        {
            maxFrameLength -= 4;

            uint currentAddress = 0;
            byte currentLength = maxFrameLength;

            numberOfCommands = 0;
            // The do-while always queues at least one command, so a zero-size area gets a single
            // zero-length dump.
            do
            {
                // An exact multiple stops after the last full chunk, e.g. 64 with chunk 32 gives
                // two commands.
                if (memorySize >= maxFrameLength)
                {
                    //full command length
                    AddCommand(new PayloadCommand(new DumpActuatorCommand(memoryType, currentAddress, currentLength)));

                    ++numberOfCommands;
                    currentAddress += maxFrameLength;
                    memorySize -= maxFrameLength;
                }
                else
                {
                    AddCommand(new PayloadCommand(new DumpActuatorCommand(memoryType, currentAddress, (Byte)memorySize)));

                    ++numberOfCommands;
                    memorySize = 0;
                }
            }
            while (memorySize > 0);

        }

        private void CreateZipFile()
        {
            // The firmware version prefixes each entry name, with a fixed fallback when none was
            // received.
            string fwVersion = string.IsNullOrEmpty(FirmwareVersion) ? "UnknowFwVersion" : FirmwareVersion;

            // File.Create overwrites an existing file; disposing the archive writes its directory
            // before the stream closes.
            using (FileStream fileStream = File.Create(FullFileName))
            {
                using (ZipArchive zipFile = new ZipArchive(fileStream, ZipArchiveMode.Create))
                {
                    // Null or empty areas get no entry, so the archive may hold fewer than three
                    // files.
                    if (InternalMemory != null && InternalMemory.Count > 0)
                    {
                        AddZipFile(zipFile, fwVersion + ".memint.encoded", InternalMemory);
                    }
                    if (ExternalMemory != null && ExternalMemory.Count > 0)
                    {
                        AddZipFile(zipFile, fwVersion + ".memext.encoded", ExternalMemory);
                    }
                    if (FabricationMemory != null && FabricationMemory.Count > 0)
                    {
                        AddZipFile(zipFile, fwVersion + ".memfab.encoded", FabricationMemory);
                    }
                }
            }
        }

        private void AddZipFile(ZipArchive zipFile, string fileName, List<byte> plainData)
        {
            // The whole area is encrypted in one call; a null result still creates the entry, left
            // empty.
            byte[] encryptedBytes = ActuatorDumpCryptoProvider.Encrypt(plainData.ToArray());

            using (Stream entryStream = zipFile.CreateEntry(fileName).Open())
            {
                if (encryptedBytes != null)
                {
                    entryStream.Write(encryptedBytes, 0, encryptedBytes.Length);
                }
                entryStream.Flush();
            }
        }

        protected override bool CommandExecuted(object executedCommand, CommandResult result)
        {
            // Any unsuccessful command returns false, and no reply data is taken from it.
            if (result != CommandResult.Successful)
            {
                return false;
            }
            // Counts follow the constructor order: 1 opens the tunnel, 2 is the security level
            // (not stored), 3 the firmware version, 4–6 the internal, external and fabrication
            // sizes, 7 the frame length, and 8 onward the dumps.
            if (NumberOfExecutedCommands >= 2) //TunnelingOpen, SecurityLevel OK
            {
                PayloadCommand payload = executedCommand as PayloadCommand;
                if (payload != null)
                {
                    switch (NumberOfExecutedCommands)
                    {
                        case 2:
                            break;
                        case 3:
                            FirmwareVersion = (payload.ActuatorCommand as InfoCommand).FirmwareVersion;
                            break;
                        case 4:
                            // MemorySize.Value throws InvalidOperationException if the reply
                            // carried no size.
                            InternalMemorySize = (payload.ActuatorCommand as InfoCommand).MemorySize.Value;
                            break;
                        case 5:
                            ExternalMemorySize = (payload.ActuatorCommand as InfoCommand).MemorySize.Value;
                            break;
                        case 6:
                            FabricationMemorySize = (payload.ActuatorCommand as InfoCommand).MemorySize.Value;
                            break;
                        case 7:
                            // Convert.ToByte throws OverflowException if the reported length does
                            // not fit in a byte.
                            byte maxFrameLength = Convert.ToByte((payload.ActuatorCommand as GetFrameLengthCommand).MaxFrameLength);
                            var dumpCommandsCount = 8; //index of first dump command

                        #region create actuator dump commands
                            int numberOfCommands;

                            FabricationMemory = new List<byte>();
                            // Areas are queued in fabrication, internal, external order, and each
                            // list is created before its commands, so the default branch can
                            // append to it.
                            CreateActuatorDumpCommands(MemoryType.Fabrication, FabricationMemorySize, maxFrameLength, out numberOfCommands);
                            dumpCommandsCount += numberOfCommands;

                            InternalMemory = new List<byte>();
                            CreateActuatorDumpCommands(MemoryType.Internal, InternalMemorySize, maxFrameLength, out numberOfCommands);
                            dumpCommandsCount += numberOfCommands;

                            ExternalMemory = new List<byte>();
                            CreateActuatorDumpCommands(MemoryType.External, ExternalMemorySize, maxFrameLength, out numberOfCommands);
                            dumpCommandsCount += numberOfCommands;
                        #endregion

                            //Tunneling close command
                            AddCommand(new TunnelCommand(false));

                            // dumpCommandsCount ends as 8 plus all dump commands, which is the
                            // task's total command count including the closing tunnel command.
                            // E.g. 4 + 2 + 1 dumps gives 15 and TotalSteps 30.
                            TotalSteps = dumpCommandsCount * 2;
                            break;
                        default:
                            // Only dump replies get here, because the closing TunnelCommand is not
                            // a PayloadCommand and the null check above skips it. Replies without
                            // received data add nothing.
                            var dumpCommand = (payload.ActuatorCommand as DumpActuatorCommand);
                            if (dumpCommand != null)
                            {
                                if (dumpCommand.ReceivedCommandData != null)
                                {
                                    switch (dumpCommand.MemoryType)
                                    {
                                        case MemoryType.Internal:
                                            InternalMemory.AddRange(dumpCommand.ReceivedCommandData);
                                            break;
                                        case MemoryType.External:
                                            ExternalMemory.AddRange(dumpCommand.ReceivedCommandData);
                                            break;
                                        case MemoryType.Fabrication:
                                            FabricationMemory.AddRange(dumpCommand.ReceivedCommandData);
                                            break;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            return true;
        }

        protected override void TaskExecuted(CommandResult result)
        {
            // The archive is written only when the whole task succeeded; otherwise no file is
            // created.
            if (result == CommandResult.Successful)
            {
                CreateZipFile();
            }
        }
    }
}

/*
 * Reads the actuator files of one key plan for one list kind (configurations, tracebacks or
 * feedbacks) from the controller in two phases. The constructor queues a count request. When the
 * count confirmation arrives, ValidFrameReceived queues one summary request per file index and
 * sends them one at a time. Each reply is parsed by GetActuatorSummaryFile into a
 * ProgrammerFileHeader and appended to ActuatorSummaryFiles. The command finishes when the list
 * holds as many entries as the reported count, or at the first error result or too-short
 * confirmation.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.PumoriController.Services.FileOverview.Commands
{
    [Serializable]
    internal class GetActuatorListCommand : Command
    {
        /// <summary>
        /// Count taken from the count confirmation; it is compared with the list size to decide
        /// whether another summary request must be sent.
        /// </summary>
        private ushort NumberOfActuatorFiles { get; set; }

        protected override Service Service => FileOverviewService.Instance;
                    
        public override int TimeoutFrame => ConfigurableValues.PumoriGetActuatorListCommandTimeoutFrame;
      
        internal ushort RequestedKeyPlanId { get; private set; }

        internal FileListType RequestedFileListType { get; private set; }

        internal List<ProgrammerFileHeader> ActuatorSummaryFiles { get; private set; }

        internal GetActuatorListCommand(ushort requestedKeyPlanId, FileListType requestedFileListType)
        {
            RequestedKeyPlanId = requestedKeyPlanId;
            RequestedFileListType = requestedFileListType;

            ActuatorSummaryFiles = new List<ProgrammerFileHeader>();

            // Request layout: identifier, key plan id in bytes 1–2 big-endian, list kind selector
            // in byte 3. For example, key plan 0x0102 with tracebacks gives [id, 01, 02, 01].
            byte[] commandData
                = new byte[]
                {
                        (byte)FileOverviewServiceRequestId.NumberOfElementsRequest,
                        0x00,
                        0x00,
                        0x00
                };

            int index = 1;
            requestedKeyPlanId.ToByteArrayBigEndian(commandData, ref index);
            // Configurations and any unlisted kind select 0; GetNumberOfElementsCommand uses the
            // same 0/1/2 selector.
            switch (requestedFileListType)
            {
                case FileListType.TraceBacks:
                    commandData[3] = 0x01;
                    break;
                case FileListType.Feedbacks:
                    commandData[3] = 0x02;
                    break;
                case FileListType.Configurations:
                default:
                    commandData[3] = 0x00;
                    break;
            }

            AddFrame(commandData);

            // The total is unknown until the count confirmation arrives, which replaces it with 1
            // plus the file count.
            TotalSteps = -1;
        }

        /// <summary>
        /// Parses the fixed header starting at byte 4: file id (4–5), device id (6–7), serial
        /// number (8–11), 16-byte GUID (12–27), timestamp seconds (28–31), configuration hash
        /// (32–35), battery actual, low and full levels (36–41), status byte (42), feature flags
        /// (43–46), and a zero-terminated name from byte 47. All multi-byte numbers are big-endian.
        /// </summary>
        private ProgrammerFileHeader GetActuatorSummaryFile(byte[] receivedPayload, FileListType fileType)
        {         
            int index = 4;

            ushort fileId = receivedPayload.ToUInt16BigEndian(ref index);
            ushort deviceId = receivedPayload.ToUInt16BigEndian(ref index);
            uint? serialNumber = receivedPayload.ToUInt32BigEndian(ref index);
            byte[] guidRaw = new byte[16];
            // The GUID bytes are passed to the Guid constructor in the order they arrive, and
            // index is advanced by hand because Array.Copy does not move it.
            Array.Copy(receivedPayload, index, guidRaw, 0, 16);
            Guid? guid = new Guid(guidRaw);
            index += 16;
            TimeStamp? timestamp = new TimeStamp(receivedPayload.ToUInt32BigEndian(ref index));
            int configurationHash = receivedPayload.ToInt32BigEndian(ref index);

            ActuatorBatteryInfo batteryInfo
                = new ActuatorBatteryInfo
                {
                    ActualLevel = receivedPayload.ToUInt16BigEndian(ref index),
                    LowLevel = receivedPayload.ToUInt16BigEndian(ref index),
                    FullLevel = receivedPayload.ToUInt16BigEndian(ref index)
                };

            // Only the two lowest bits carry the status, so only values 0–3 can result; the rest
            // of the byte is ignored.
            FileStatus fileStatus = (FileStatus)(receivedPayload[index] & 0x03);

            index++;

            AdditionalFeature infoData = (AdditionalFeature) receivedPayload.ToUInt32BigEndian(ref index);

            // The name uses the command's active encoding, while the firmware version read further
            // on is always decoded as ISO 8859-1.
            string name = receivedPayload.ToAsciiStringZeroTerminated(ActiveStringEncoding, ref index);

            // Handle UNKNOWN serial number transmitted as: 0x00000000 --> Set NULL
            if(serialNumber.Value == 0)
            {
                serialNumber = null;
            }

            // A zero timestamp and an all-zero GUID are handled like the zero serial number above:
            // the field becomes null.
            if (timestamp.Value.TotalSeconds == 0)
            {
                timestamp = null;
            }

            if (guidRaw.ConsistsOfZeros(16))
            {
                guid = null;
            }

            ProgrammerFileHeader fileSummary = null;
            // The three kinds differ in FileKind and file-name extension, and tracebacks and
            // feedbacks report FileStatus.Unknown instead of the received status bits. The file
            // name is the file id as four uppercase hex digits plus the extension, so file id 26
            // as a configuration gives 001A.BMC.
            switch (fileType)
            {
                case FileListType.Configurations:
                    fileSummary
                       = new ProgrammerFileHeader
                       {
                           FileId = fileId,
                           FileKind = ProgrammerFileKind.ConfigurationFile,
                           Name = name,
                           DeviceId = deviceId,
                           SerialNumber = serialNumber,
                           Guid = guid,
                           Modified = timestamp,
                           ConfigurationHash = configurationHash,
                           BatteryLevel = batteryInfo.BatteryLevel,
                           FileStatus = fileStatus,
                           InfoData = infoData,
                           FileName = $"{fileId:X4}.BMC"
                       };
                    break;
                case FileListType.TraceBacks:
                    fileSummary 
                       = new ProgrammerFileHeader
                       {
                           FileId = fileId,
                           FileKind = ProgrammerFileKind.TraceBackFile,
                           Name = name,
                           DeviceId = deviceId,
                           SerialNumber = serialNumber,
                           Guid = guid,
                           Modified = timestamp,
                           ConfigurationHash = configurationHash,
                           BatteryLevel = batteryInfo.BatteryLevel,
                           FileStatus = FileStatus.Unknown,
                           InfoData = infoData,
                           FileName = $"{fileId:X4}.BMT"
                       };
                    break;
                case FileListType.Feedbacks:
                    fileSummary 
                        = new ProgrammerFileHeader
                        {
                            FileId = fileId,
                            FileKind = ProgrammerFileKind.FeedbackFile,
                            Name = name,
                            DeviceId = deviceId,
                            SerialNumber = serialNumber,
                            Guid = guid,
                            Modified = timestamp,
                            ConfigurationHash = configurationHash,
                            BatteryLevel = batteryInfo.BatteryLevel,
                            FileStatus = FileStatus.Unknown,
                            InfoData = infoData,
                            FileName = $"{fileId:X4}.BMF"
                        };
                    break;
                default:
                    // Any other list kind returns null before the optional fields are read.
                    return null;
            }
     
            // The optional fields sit at fixed offsets that do not depend on where the name ended.
            // Bytes 79–98 hold the programming-master block: a 10-byte UID (79–88), type (89), SPC
            // (90–93), SPC mode (94) and file counter (95–98), 20 bytes in all. When all 20 bytes
            // are zero, the block is skipped and those properties are left unset.
            if (receivedPayload.Length >= 99)
            {
                if (!receivedPayload.ConsistsOfZeros(79, 20))
                {
                    index = 79;
                    byte[] programmingMasterUid = receivedPayload.ToByteArray(ref index, 10);
                    fileSummary.ProgrammingMasterUid = new UID(programmingMasterUid);

                    // Only the two known master types are kept; every other byte value, Unknown
                    // included, maps to Unknown, so an unexpected byte never becomes an undefined
                    // enum member.
                    switch (receivedPayload[index])
                    {
                        case (byte)ProgrammingMasterType.EkomiDongle:
                            fileSummary.ProgrammingMasterType = ProgrammingMasterType.EkomiDongle;
                            break;
                        case (byte)ProgrammingMasterType.UsbDongle:
                            fileSummary.ProgrammingMasterType = ProgrammingMasterType.UsbDongle;
                            break;
                        case (byte)ProgrammingMasterType.Unknown:
                        default:
                            // Programming master type: Unknown
                            fileSummary.ProgrammingMasterType = ProgrammingMasterType.Unknown;
                            break;
                    }

                    index++;

                    fileSummary.Spc = receivedPayload.ToUInt32BigEndian(ref index);

                    // SPC mode, unlike the master type, is cast directly without checking its
                    // range.
                    fileSummary.SpcMode = (SpcMode)receivedPayload[index];
                    index++;

                    fileSummary.FileCounter = receivedPayload.ToUInt32BigEndian(ref index);
                }
            }

            // A payload of at least 100 bytes carries the firmware version string, starting at
            // byte 99.
            if (receivedPayload.Length >= 100)
            {
                index = 99;
                fileSummary.FirmwareVersion = receivedPayload.ToAsciiStringZeroTerminated(StringEncoding.ISO_8859_1, ref index);
            }

            // Battery type (byte 112) and quantity (byte 113) need at least 114 bytes; both are
            // read as single raw bytes.
            if (receivedPayload.Length >= 114)
            {
                index = 112;
                fileSummary.BatteryType = (BatteryType)receivedPayload[index];
                index += 1;
                fileSummary.BatteryQuantity = receivedPayload[index];
            }
           
            return fileSummary;
        }

        /// <summary>
        /// Both confirmation kinds are told apart by byte 0; empty payloads and other identifiers
        /// are ignored here and do not end the command.
        /// </summary>
        protected override void ValidFrameReceived(Frame receivedFrame)
        {
            if (receivedFrame.Payload.Length != 0)
            {
                #region NumberOfElementsConfirmation

                if (receivedFrame.Payload[0] == (byte)FileOverviewServiceConfirmationId.NumberOfElementsConfirmation)
                {
                    if (receivedFrame.Payload.Length >= 4) // Payload = FileOverviewServiceConfirmationId (1 byte), CommandResult (1 byte), NumberOfActuatorSummaryFiles (2 byte)
                    {
                        if (receivedFrame.Payload[1] == (byte)FileOverviewResult.NoError)
                        {
                            int index = 2;

                            NumberOfActuatorFiles = receivedFrame.Payload.ToUInt16BigEndian(ref index);

                            // One step for the count plus one per file: a count of 3 gives
                            // TotalSteps 4 and queues requests for indices 0, 1 and 2.
                            TotalSteps = 1 + NumberOfActuatorFiles;

                            // Request summary of each file if the file count is not 0
                            if (NumberOfActuatorFiles > 0)
                            {
                                // All summary requests are queued first; SendNextFrame is called
                                // once here and again after each summary reply, so one request is
                                // outstanding at a time.
                                for (ushort i = 0; i < NumberOfActuatorFiles; i++)
                                {
                                    byte[] commandData
                                        = new byte[]
                                        {
                                                (byte)FileOverviewServiceRequestId.ActuatorSummaryFileRequest,
                                                0x00,
                                                0x00
                                        };

                                    index = 1;
                                    i.ToByteArrayBigEndian(commandData, ref index);

                                    AddFrame(commandData);
                                }

                                SendNextFrame();
                            }
                            else
                            {
                                // A count of zero ends the command at once with an empty list.
                                CommandExecuted();
                            }
                        }
                        else
                        {
                            // Any result other than NoError ends the command with that result.
                            CommandExecuted((FileOverviewResult)receivedFrame.Payload[1]);
                        }
                    }
                    else
                    {
                        CommandExecuted(CommandResult.InvalidConfirmationStructure);
                    }
                }
                #endregion NumberOfElementsConfirmation

                #region ActuatorSummaryFileConfirmation

                else if (receivedFrame.Payload[0] == (byte)FileOverviewServiceConfirmationId.ActuatorSummaryFileConfirmation)
                {
                    if(receivedFrame.Payload.Length >= 42) // Payload = FileOverviewServiceConfirmationId (1 byte), ReservedByte (1 byte), FileId (2 byte), CommandResult (1 byte), >= 39 bytes exported file's header
                    {
                        // The result is taken from byte 3, and the header is parsed from byte 4
                        // on.
                        if (receivedFrame.Payload[3] == (byte)FileOverviewResult.NoError)
                        {
                            ProgrammerFileHeader file = GetActuatorSummaryFile(receivedFrame.Payload, RequestedFileListType);
                            ActuatorSummaryFiles.Add(file);
                            // Completion is decided by list size, not by matching file ids, so
                            // each successful reply counts once in arrival order.
                            if (ActuatorSummaryFiles.Count < NumberOfActuatorFiles)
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
                        CommandExecuted(CommandResult.InvalidConfirmationStructure);
                    }
                }
                #endregion ActuatorSummaryFileConfirmation
            }
        }
    }
}

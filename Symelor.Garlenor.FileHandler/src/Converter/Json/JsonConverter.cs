/*
 * Converts actuator configurations, traceback logs, feedback logs and media files between their
 * in-memory DTOs and JSON files using Newtonsoft.Json. Each public WriteJsonFile overload first
 * maps the DTO to a Json* object through a To* builder, throws ApplicationException if the builder
 * returns null, and only then opens the target file and serialises it with indentation. Each Read
 * method deserialises the file into the matching Json* type and hands it to a From* builder, which
 * checks the meta version before rebuilding the DTO. The actuator builders run a fixed chain of
 * section converters over one shared target object and stop at the first section that reports
 * failure. The header, general settings and misc settings converters are defined at the end of
 * this part of the partial class.
 */
using System;
using System.IO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.FeedbackFile;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.TraceBackFile;
using Newtonsoft.Json;
using FileType = Symelor.Garlenor.DTO.Actuator.FileType;

namespace Symelor.Garlenor.FileHandler.Converter.Json
{
    public partial class JsonConverter
    {
        /// <summary>
        /// Written into meta.version of every actuator, traceback and feedback file, and compared
        /// for exact equality on import. A file carrying version 2 or 0 is therefore rejected with
        /// ApplicationException rather than read partially.
        /// </summary>
        private const int SupportedJsonVersion = 1;
        /// <summary>
        /// The media format keeps its own version counter, which FromJsonMediaFile checks. Changing
        /// one constant leaves the other format unaffected.
        /// </summary>
        private const int SupportedJsonMediaVersion = 1;

        /// <summary>
        /// The DTO is converted before the file is opened. If any section converter fails, the
        /// exception is thrown first and an existing file at fullFileName is left untouched.
        /// </summary>
        public static void WriteJsonFile(ActuatorFile actuatorFile, string fullFileName, bool overwriteFile)
        {
            var jsonFile = ToJsonActuator(actuatorFile);

            if (jsonFile == null)
            {
                throw new ApplicationException("Could not convert to JSON object.");
            }

            // With overwriteFile false, the write uses FileMode.CreateNew and throws IOException
            // if the file already exists.
            WriteFile(jsonFile, fullFileName, overwriteFile);
        }

        /// <summary>
        /// Follows the same convert, check and write sequence as the actuator overload. Only the
        /// header and the traceback entries are mapped.
        /// </summary>
        public static void WriteJsonFile(ActuatorTraceback traceBackFile, string fullFileName, bool overwriteFile)
        {
            var jsonFile = ToJsonTraceBack(traceBackFile);

            if (jsonFile == null)
            {
                throw new ApplicationException("Could not convert to JSON object.");
            }

            WriteFile(jsonFile, fullFileName, overwriteFile);
        }

        /// <summary>
        /// Feedback counterpart: maps the header plus the feedback entries, with the same null
        /// check and file mode handling.
        /// </summary>
        public static void WriteJsonFile(ActuatorFeedback feedbackFile, string fullFileName, bool overwriteFile)
        {
            var jsonFile = ToJsonFeedback(feedbackFile);

            if (jsonFile == null)
            {
                throw new ApplicationException("Could not convert to JSON object.");
            }

            WriteFile(jsonFile, fullFileName, overwriteFile);
        }

        /// <summary>
        /// Media files use the media version constant and their own serialiser overload.
        /// </summary>
        public static void WriteJsonFile(MediaFile media, string fullFileName, bool overwriteFile)
        {
            JsonMedia jsonFile = ToJsonMedia(media);

            if (jsonFile == null)
            {
                throw new ApplicationException("Could not convert to JSON object.");
            }

            // The explicit cast to JsonMediaFile makes overload resolution pick the WriteFile that
            // takes a JsonMediaFile instead of the JsonFile one.
            WriteFile((JsonMediaFile)jsonFile, fullFileName, overwriteFile);
        }

        /// <summary>
        /// Throws ApplicationException on a version mismatch, but returns null when a section
        /// converter in FromJsonActuator reports failure. Callers need to handle both outcomes.
        /// </summary>
        public static ActuatorFile ReadJsonFile(string fullFileName)
        {
            // FileMode.Open throws if the file does not exist. The file is opened for reading
            // only and other processes may keep reading or writing it while the read runs.
            using (FileStream fileStream = File.Open(fullFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fileStream))
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    // A serializer with default settings reads the file. Property names must match
                    // the Json* types as WriteFile writes them, and WriteFile also uses default
                    // settings.
                    var serializer = new JsonSerializer();
                    return FromJsonActuator(serializer.Deserialize<JsonActuator>(reader));
                }
            }
        }

        /// <summary>
        /// Opens the file the same way as ReadJsonFile: it must exist, it is opened read-only, and
        /// it stays shared for reading and writing. The content is mapped through
        /// FromJsonTraceBack.
        /// </summary>
        public static ActuatorTraceback ReadJsonTraceBackFile(string fullFileName)
        {
            using (FileStream fileStream = File.Open(fullFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fileStream))
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    var serializer = new JsonSerializer();
                    return FromJsonTraceBack(serializer.Deserialize<JsonTraceBack>(reader));
                }
            }
        }

        /// <summary>
        /// Feedback reader, with the same open mode and version handling as the traceback reader.
        /// </summary>
        public static ActuatorFeedback ReadJsonFeedbackFile(string fullFileName)
        {
            using (FileStream fileStream = File.Open(fullFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fileStream))
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    var serializer = new JsonSerializer();
                    return FromJsonFeedback(serializer.Deserialize<JsonFeedback>(reader));
                }
            }
        }

        /// <summary>
        /// cardConfiguration is only passed through to the transponder conversion.
        /// </summary>
        public static MediaFile ReadJsonMediaFile(string fullFileName, CardConfiguration cardConfiguration)
        {
            // Starting from an empty MediaFile means an input that deserialises to null, such as
            // an empty file, yields an empty MediaFile instead of an exception.
            var result = new MediaFile();
            using (FileStream fileStream = File.Open(fullFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fileStream))
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    var serializer = new JsonSerializer();
                    var jsonFile = serializer.Deserialize<JsonMediaFile>(reader);

                    if (jsonFile != null)
                    {
                        // May replace result with null when the transponder conversion fails, so a
                        // non-null return is not guaranteed.
                        result = FromJsonMediaFile(jsonFile, cardConfiguration);
                    }
                }
            }

            return result;
        }

        #region Actuator

        /// <summary>
        /// Builds the JSON object section by section on one shared jsonActuator instance. Each
        /// ToJson* step fills its own property and returns false to abort the whole export.
        /// </summary>
        internal static JsonActuator ToJsonActuator(ActuatorFile actuatorFile)
        {
            // Captured once so that all date parts of the creation time come from the same moment.
            var now = DateTime.Now;
            // The created time is rebuilt from its components, which drops fractions of a second:
            // 14:03:27.845 becomes 14:03:27.000. This constructor also gives the value
            // DateTimeKind.Unspecified rather than Local.
            var jsonActuator = new JsonActuator
            {
                meta = new Meta
                {
                    version = SupportedJsonVersion,
                    created = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second)
                }
            };

            // The header is mapped first and the other sections follow in this fixed order. A
            // false from any step returns null, and the sections already filled are discarded with
            // the object.
            if (!ToJsonHeader(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonWhitelist(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonMasterMedias(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonTimeInfo(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonSModule(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonGeneralSettings(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonMiscSettings(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonBlacklist(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonCardLink(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonLegicAdvantConfiguration(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonMifareConfiguration(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonZigBee(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonOss(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonCabinetLock(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonMobileAccess(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonBluetoothConfiguration(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonWhitelistMultiOutput(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonOutputConfiguration(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonTimeProTimeProfiles(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonHolidaySpecialdaysBlocks(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonAccessOnCardConfiguration(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonBatteryConfiguration(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonCardLinkUpdate(actuatorFile, jsonActuator))
            {
                return null;
            }

            if (!ToJsonAppleWalletConfiguration(actuatorFile, jsonActuator))
            {
                return null;
            }

            // Reached only when every section converter above returned true.
            return jsonActuator;
        }

        /// <summary>
        /// Mirrors ToJsonActuator, running the same sections in the same order to fill a fresh
        /// ActuatorFile. A version mismatch throws, while a failing section returns null.
        /// </summary>
        internal static ActuatorFile FromJsonActuator(JsonActuator jsonActuator)
        {
            // meta is dereferenced directly, so the JSON must contain a meta object for the
            // version check to run.
            if (jsonActuator.meta.version != SupportedJsonVersion)
            {
                throw new ApplicationException("The JSON file version is not supported.");
            }

            // Sections whose FromJson* converter accepts an absent JSON property, as
            // FromJsonGeneralSettings does, leave this object's default values in place.
            var actuatorFile = new ActuatorFile();

            if (!FromJsonHeader(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonWhitelist(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonMasterMedias(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonTimeInfo(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonSModule(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonGeneralSettings(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonMiscSettings(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonBlacklist(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonCardLink(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonLegicAdvantConfiguration(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonMifareConfiguration(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonZigBee(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonOss(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonCabinetLock(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonMobileAccess(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonBluetoothConfiguration(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonWhitelistMultiOutput(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonOutputConfiguration(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonTimeProTimeProfiles(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonHolidaySpecialdaysBlocks(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonAccessOnCardConfiguration(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonBatteryConfiguration(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonCardLinkUpdate(jsonActuator, actuatorFile))
            {
                return null;
            }

            if (!FromJsonAppleWalletConfiguration(jsonActuator, actuatorFile))
            {
                return null;
            }

            return actuatorFile;
        }

        #endregion

        #region TraceBack

        /// <summary>
        /// Traceback export applies the same timestamp truncation as the actuator export, then maps
        /// the header and the traceback entries in that order.
        /// </summary>
        internal static JsonTraceBack ToJsonTraceBack(ActuatorTraceback actuatorTraceBack)
        {
            var now = DateTime.Now;
            var jsonTraceBack = new JsonTraceBack
            {
                meta = new Meta
                {
                    version = SupportedJsonVersion,
                    created = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second)
                }
            };

            // ToJsonHeader takes the base types ActuatorFileBase and JsonFile, so one header
            // mapping serves actuator, traceback and feedback files alike.
            if (!ToJsonHeader(actuatorTraceBack, jsonTraceBack))
            {
                return null;
            }

            if (!ToJsonTraceBacks(actuatorTraceBack, jsonTraceBack))
            {
                return null;
            }

            return jsonTraceBack;
        }

        /// <summary>
        /// Uses the same version constant as actuator files and checks it before creating the
        /// result object.
        /// </summary>
        internal static ActuatorTraceback FromJsonTraceBack(JsonTraceBack jsonTraceBack)
        {
            if (jsonTraceBack.meta.version != SupportedJsonVersion)
            {
                throw new ApplicationException("The JSON file version is not supported.");
            }

            var actuatorTraceBack = new ActuatorTraceback();

            if (!FromJsonHeader(jsonTraceBack, actuatorTraceBack))
            {
                return null;
            }

            if (!FromJsonTraceBacks(jsonTraceBack, actuatorTraceBack))
            {
                return null;
            }

            return actuatorTraceBack;
        }

        #endregion

        #region Feedback

        /// <summary>
        /// Feedback export, structured like ToJsonTraceBack: meta first, then header, then the
        /// feedback entries.
        /// </summary>
        internal static JsonFeedback ToJsonFeedback(ActuatorFeedback actuatorFeedback)
        {
            var now = DateTime.Now;
            var jsonFeedback = new JsonFeedback
            {
                meta = new Meta
                {
                    version = SupportedJsonVersion,
                    created = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second)
                }
            };

            if (!ToJsonHeader(actuatorFeedback, jsonFeedback))
            {
                return null;
            }

            if (!ToJsonFeedbacks(actuatorFeedback, jsonFeedback))
            {
                return null;
            }

            return jsonFeedback;
        }

        /// <summary>
        /// A version mismatch throws ApplicationException, while a failure in the header or
        /// feedback conversion returns null.
        /// </summary>
        internal static ActuatorFeedback FromJsonFeedback(JsonFeedback jsonFeedback)
        {
            if (jsonFeedback.meta.version != SupportedJsonVersion)
            {
                throw new ApplicationException("The JSON file version is not supported.");
            }

            var actuatorFeedback = new ActuatorFeedback();

            if (!FromJsonHeader(jsonFeedback, actuatorFeedback))
            {
                return null;
            }

            if (!FromJsonFeedbacks(jsonFeedback, actuatorFeedback))
            {
                return null;
            }

            return actuatorFeedback;
        }

        #endregion

        #region Media

        /// <summary>
        /// Only the transponder data is converted. The meta goes into the Meta property with the
        /// media version constant, not the one used for actuator files.
        /// </summary>
        internal static JsonMedia ToJsonMedia(MediaFile media)
        {
            var now = DateTime.Now;
            var jsonMedia = new JsonMedia
            {
                Meta = new Meta
                {
                    version = SupportedJsonMediaVersion,
                    created = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second)
                }
            };

            if (!ToJsonTransponder(media, jsonMedia))
            {
                return null;
            }

            return jsonMedia;
        }

        /// <summary>
        /// A null argument gets the same version-not-supported exception as a mismatched version.
        /// ReadJsonMediaFile already skips null, so this branch matters for other callers.
        /// </summary>
        internal static MediaFile FromJsonMediaFile(JsonMediaFile jsonMediaFile, CardConfiguration cardConfiguration)
        {
            if (jsonMediaFile == null || jsonMediaFile.Meta.version != SupportedJsonMediaVersion)
            {
                throw new ApplicationException("The JSON file version is not supported.");
            }

            var mediaFile = new MediaFile();

            // The target mediaFile comes before the JSON source here, the reverse of the argument
            // order used by the actuator section converters.
            if (!FromJsonTransponder(mediaFile, jsonMediaFile, cardConfiguration))
            {
                return null;
            }

            return mediaFile;
        }

        #endregion

        #region Common

        /// <summary>
        /// File.Open with only a mode opens the file for reading and writing with no sharing.
        /// FileMode.Create truncates an existing file, while CreateNew throws if one exists.
        /// </summary>
        private static void WriteFile(JsonFile jsonFile, string fullFileName, bool overwriteFile)
        {
            var fileMode = overwriteFile ? FileMode.Create : FileMode.CreateNew;
            using (FileStream fileStream = File.Open(fullFileName, fileMode))
            {
                using (StreamWriter sw = new StreamWriter(fileStream))
                using (JsonTextWriter writer = new JsonTextWriter(sw))
                {
                    // Indented output puts each property on its own line in the written file.
                    writer.Formatting = Formatting.Indented;
                    var serializer = new JsonSerializer();
                    // Disposing the JSON writer and then the StreamWriter flushes the buffered
                    // text to the file before the FileStream is closed.
                    serializer.Serialize(writer, jsonFile);
                }
            }
        }

        /// <summary>
        /// Same body as the JsonFile overload, kept as a separate overload so a JsonMediaFile can
        /// be written.
        /// </summary>
        private static void WriteFile(JsonMediaFile jsonFile, string fullFileName, bool overwriteFile)
        {
            var fileMode = overwriteFile ? FileMode.Create : FileMode.CreateNew;
            using (FileStream fileStream = File.Open(fullFileName, fileMode))
            {
                using (StreamWriter sw = new StreamWriter(fileStream))
                using (JsonTextWriter writer = new JsonTextWriter(sw))
                {
                    writer.Formatting = Formatting.Indented;
                    var serializer = new JsonSerializer();
                    serializer.Serialize(writer, jsonFile);
                }
            }
        }

        /// <summary>
        /// Copies every header field. Enums become their names through ToString, so a flags value
        /// with two members is written as "A, B", while Guid, Salt, BatteryInfo and
        /// ProgrammingMasterUid go through ConvertToString. The method always returns true.
        /// </summary>
        private static bool ToJsonHeader(ActuatorFileBase actuatorFile, JsonFile jsonActuator)
        {
            // BatteryType uses ?. so a missing battery type is written as null. InfoData is
            // written as its uint value and Modified is converted to DateTime?, and FromJsonHeader
            // reverses each with a matching cast.
            jsonActuator.header = new JsonHeader
            {
                name = actuatorFile.Header.Name,
                guid = actuatorFile.Header.Guid.ConvertToString(),
                serialNumber = actuatorFile.Header.SerialNumber,
                cryptoType = actuatorFile.Header.CryptoType.ToString(),
                operatorName = actuatorFile.Header.Operator,
                fileType = actuatorFile.Header.FileType.ToString(),
                modified = (DateTime?)actuatorFile.Header.Modified,
                fileProtection = actuatorFile.Header.FileProtection.ToString(),
                keyPlanName = actuatorFile.Header.KeyPlanName,
                deviceId = actuatorFile.Header.DeviceId,
                targetVersion = actuatorFile.Header.TargetVersion,
                salt = actuatorFile.Header.Salt.ConvertToString(),
                configurationHash = actuatorFile.Header.ConfigurationHash,
                batteryInfo = actuatorFile.Header.BatteryInfo.ConvertToString(),
                batteryLevel = actuatorFile.Header.BatteryLevel,
                batteryType = actuatorFile.Header.BatteryType?.ToString(),
                batteryQuantity = actuatorFile.Header.BatteryQuantity,
                fileStatus = actuatorFile.Header.FileStatus.ToString(),
                firmwareVersion = actuatorFile.Header.FirmwareVersion,
                infoData = (uint) actuatorFile.Header.InfoData,
                virtualMaster = actuatorFile.Header.VirtualMaster.ToString(),
                programmingMasterUid = actuatorFile.Header.ProgrammingMasterUid.ConvertToString(),
                programmingMasterType = actuatorFile.Header.ProgrammingMasterType.ToString(),
                programmingMasterName = actuatorFile.Header.ProgrammingMasterName,
                avc = actuatorFile.Header.Avc,
                avcEnabled = actuatorFile.Header.AvcEnabled,
                spc = actuatorFile.Header.Spc,
                spcMode = actuatorFile.Header.SpcMode.ToString(),
                fileCounter = actuatorFile.Header.FileCounter,
                isSpecialConfiguration = actuatorFile.Header.IsSpecialConfiguration,
                connectedPeriphery = actuatorFile.Header.ConnectedPeriphery.ToString()
            };

            // Export licence info only if it is present. Importer will ignore its default values.
            if (actuatorFile.Header.LicenceInfo != null)
            {
                // Only the licence version and the names of SystemLevel and FunctionFlags are
                // carried. Without a licence the property stays unset on the JSON header.
                jsonActuator.header.licenceInfo = new JsonLicenceInfo
                {
                    version = actuatorFile.Header.LicenceInfo.Version,
                    systemLevel = actuatorFile.Header.LicenceInfo.SystemLevel.ToString(),
                    functionFlags = actuatorFile.Header.LicenceInfo.FunctionFlags.ToString()
                };
            }

            return true;
        }

        /// <summary>
        /// Replaces any existing header with a new ActuatorHeader. Each string is parsed back with
        /// the BaseTypeConverter extension matching its exported form, such as
        /// ConvertToNullableEnum for BatteryType and ConvertToFlaggedNullableEnumUInt16 for
        /// ConnectedPeriphery.
        /// </summary>
        private static bool FromJsonHeader(JsonFile jsonActuator, ActuatorFileBase actuatorFile)
        {
            // header is used without a null check, so every imported file must contain a header
            // section.
            JsonHeader jsonHeader = jsonActuator.header;
            actuatorFile.Header = new ActuatorHeader
            {
                Name = jsonHeader.name,
                Guid = jsonHeader.guid.ConvertToGuid(),
                SerialNumber = jsonHeader.serialNumber,
                CryptoType = jsonHeader.cryptoType.ConvertToEnum<CryptoType>(),
                Operator = jsonHeader.operatorName,
                FileType = jsonHeader.fileType.ConvertToEnum<FileType>(),
                Modified = (Symelor.Shared.Common.Timing.TimeStamp?)jsonHeader.modified,
                FileProtection = jsonHeader.fileProtection.ConvertToEnum<FileProtection>(),
                KeyPlanName = jsonHeader.keyPlanName,
                DeviceId = jsonHeader.deviceId,
                TargetVersion = jsonHeader.targetVersion,
                Salt = jsonHeader.salt.ConvertToByteArray(),
                ConfigurationHash = jsonHeader.configurationHash,
                BatteryInfo = jsonHeader.batteryInfo.ConvertToByteArray(),
                BatteryLevel = jsonHeader.batteryLevel,
                BatteryType = jsonHeader.batteryType.ConvertToNullableEnum<BatteryType>(),
                BatteryQuantity = jsonHeader.batteryQuantity,
                FileStatus = jsonHeader.fileStatus.ConvertToEnum<FileStatus>(),
                FirmwareVersion = jsonHeader.firmwareVersion,
                InfoData = (AdditionalFeature) jsonHeader.infoData,
                VirtualMaster = jsonHeader.virtualMaster.ConvertToEnum<VirtualMaster>(),
                ProgrammingMasterUid = jsonHeader.programmingMasterUid.ConvertToUid(),
                ProgrammingMasterType = jsonHeader.programmingMasterType.ConvertToEnum<ProgrammingMasterType>(),
                ProgrammingMasterName = jsonHeader.programmingMasterName,
                Avc = jsonHeader.avc,
                AvcEnabled = jsonHeader.avcEnabled,
                Spc = jsonHeader.spc,
                SpcMode = jsonHeader.spcMode.ConvertToEnum<SpcMode>(),
                FileCounter = jsonHeader.fileCounter,
                IsSpecialConfiguration = jsonHeader.isSpecialConfiguration,
                ConnectedPeriphery = jsonHeader.connectedPeriphery.ConvertToFlaggedNullableEnumUInt16<Periphery>(),
            };

            // When the JSON has no licenceInfo, the header's LicenceInfo is not assigned here,
            // matching the export, which omits it when it is null.
            if (jsonHeader.licenceInfo != null)
            {
                actuatorFile.Header.LicenceInfo = new ActuatorLicenceInfo
                {
                    Version = jsonHeader.licenceInfo.version,
                    SystemLevel = jsonHeader.licenceInfo.systemLevel.ConvertToEnum<SystemLevel>(),
                    FunctionFlags = jsonHeader.licenceInfo.functionFlags.ConvertToEnum<FunctionFlags>()
                };
            }

            // Always returns true, so the header step never stops the import chain by itself.
            return true;
        }

        #region General

        /// <summary>
        /// Exports the general settings. WhitelistMode is stored under the JSON name
        /// identificationMode, and TracebackFlags is written through ToString, so several flags
        /// appear as comma-separated names.
        /// </summary>
        private static bool ToJsonGeneralSettings(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            jsonActuator.generalSettings = new JsonGeneralSettings
            {
                accessMode = actuatorFile.AccessMode.ToString(),
                identificationMode = actuatorFile.WhitelistMode.ToString(),
                signalisation = actuatorFile.Signalisation.ToString(),
                boltOpenDuration = actuatorFile.BoltOpenDuration,
                boltRecreationTime = actuatorFile.BoltRecreationTime,
                isAnyCidEnabled = actuatorFile.IsAnyCidModeEnabled,
                isDataConsistencyEnabled = actuatorFile.DoEnsureDataConsistency,
                isModificationEnabled = actuatorFile.ModificationsEnabled,
                traceBackInfo = actuatorFile.TracebackFlags.ToString(),
                doNotOverwriteBlacklist = actuatorFile.DoNotOverwriteBlacklist,
                isPinEnabled = actuatorFile.IsPinEnabled
            };

            // Always returns true, so this step never aborts ToJsonActuator.
            return true;
        }

        /// <summary>
        /// A missing generalSettings section is accepted and leaves the ActuatorFile defaults in
        /// place, whereas the header section is required.
        /// </summary>
        private static bool FromJsonGeneralSettings(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.generalSettings == null)
            {
                return true;
            }

            actuatorFile.AccessMode = jsonActuator.generalSettings.accessMode.ConvertToEnum<AccessMode>();
            // The JSON name identificationMode maps back to WhitelistMode, mirroring
            // ToJsonGeneralSettings.
            actuatorFile.WhitelistMode = jsonActuator.generalSettings.identificationMode.ConvertToEnum<WhitelistMode>();
            // Signalisation is parsed with the nullable converter, unlike AccessMode and
            // WhitelistMode, which use the plain ConvertToEnum.
            actuatorFile.Signalisation = jsonActuator.generalSettings.signalisation.ConvertToNullableEnum<Signalisation>();
            actuatorFile.BoltOpenDuration = jsonActuator.generalSettings.boltOpenDuration;
            actuatorFile.BoltRecreationTime = jsonActuator.generalSettings.boltRecreationTime;
            actuatorFile.IsAnyCidModeEnabled = jsonActuator.generalSettings.isAnyCidEnabled;
            actuatorFile.DoEnsureDataConsistency = jsonActuator.generalSettings.isDataConsistencyEnabled;
            actuatorFile.ModificationsEnabled = jsonActuator.generalSettings.isModificationEnabled;
            // The flagged converter is used because the exported text may list several
            // TracebackFlags names joined by commas.
            actuatorFile.TracebackFlags = jsonActuator.generalSettings.traceBackInfo.ConvertToFlaggedNullableEnum<TracebackFlags>();
            actuatorFile.DoNotOverwriteBlacklist = jsonActuator.generalSettings.doNotOverwriteBlacklist;
            actuatorFile.IsPinEnabled = jsonActuator.generalSettings.isPinEnabled;

            return true;
        }

        /// <summary>
        /// The misc section also carries BoltOpenDuration, so the same value appears in both
        /// generalSettings and miscSettings of a written file.
        /// </summary>
        private static bool ToJsonMiscSettings(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            jsonActuator.miscSettings = new JsonMiscSettings
            {
                boltOpenDuration = actuatorFile.BoltOpenDuration,
                ledEnabled = actuatorFile.LedEnabled.ToString(),
                buzzerEnabled = actuatorFile.BuzzerEnabled.ToString(),
                hackModeEnabled = actuatorFile.HackModeEnabled.ToString(),
                mutationSignalisationEnabled = actuatorFile.MutationSignalisationEnabled
            };

            // Always returns true, like the other settings exporters in this section.
            return true;
        }

        #endregion

        #endregion
    }
}

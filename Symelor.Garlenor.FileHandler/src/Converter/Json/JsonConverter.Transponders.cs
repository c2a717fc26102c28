/*
 * Converts actuator and media-file data between the domain DTOs and the Newtonsoft-based JSON
 * model, as part of the JsonConverter partial class. The actuator helpers copy optional sections
 * (holiday and special-day blocks, access-on-card, Apple Wallet settings) field by field, skip any
 * section that is null on the source side, and return true. ToJsonTransponder walks each
 * transponder container and picks a configuration branch from its technology family. It emits only
 * the segments or files whose data list came out non-empty. FromJsonTransponder goes the other
 * way: it parses the technology string into an enum and hands off to a per-technology builder such
 * as FromLegicContainer. It then appends a new TransponderContainer holding the built
 * configuration and a fresh MediaDataContext that the builder filled.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.ActuatorStatus;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Garlenor.DTO.MediaApplications.Data.Identification;
using Symelor.Garlenor.DTO.MediaApplications.Data.Traceback;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.MediaFile;
using Symelor.Shared.Common.Timing;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Symelor.Garlenor.FileHandler.Converter.Json
{
    public partial class JsonConverter
    {
        /// <summary>
        /// Rebuilds the actuator's holiday and special-day blocks from JSON into a fixed array of
        /// 14 slots. A JSON block at index i lands in slot i. JSON blocks past the fourteenth are
        /// ignored, and missing or null ones leave their slot null. For example, three JSON blocks
        /// with the middle one null fill slots 0 and 2 only, leaving slot 1 and slots 3 to 13 null.
        /// </summary>
        private static bool FromJsonHolidaySpecialdaysBlocks(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            // A null JSON array leaves HolidaySpecialdaysBlocks on the actuator file unchanged
            // rather than setting an empty array.
            if (jsonActuator.holidaySpecialdaysBlocks == null)
            {
                return true;
            }
            actuatorFile.HolidaySpecialdaysBlocks = new ActuatorHolidaySpecialdaysBlock[14];

            for (int blockIndex = 0; blockIndex < 14; blockIndex++)
            {
                // The length check comes first so that a JSON array shorter than 14 is never
                // indexed past its end.
                if (jsonActuator.holidaySpecialdaysBlocks.Length > blockIndex
                    && jsonActuator.holidaySpecialdaysBlocks[blockIndex] != null)
                {
                    // All three lists are created up front, so the loops below can add to them and
                    // an empty JSON list still yields an empty, non-null list.
                    var block = new ActuatorHolidaySpecialdaysBlock
                    {
                        Holidays = new List<TimeStampRange>(),
                        SpecialDays1 = new List<TimeStampRange>(),
                        SpecialDays2 = new List<TimeStampRange>()
                    };
                    actuatorFile.HolidaySpecialdaysBlocks[blockIndex] = block;

                    // holidays map to Holidays, publicHolidaysA to SpecialDays1 and
                    // publicHolidaysB to SpecialDays2. Each JSON start/end pair becomes one
                    // TimeStampRange, in the same order.
                    foreach (var holiday in jsonActuator.holidaySpecialdaysBlocks[blockIndex].holidays)
                    {
                        actuatorFile.HolidaySpecialdaysBlocks[blockIndex].Holidays.Add(new TimeStampRange(holiday.start, holiday.end));
                    }
                    foreach (var holiday in jsonActuator.holidaySpecialdaysBlocks[blockIndex].publicHolidaysA)
                    {
                        actuatorFile.HolidaySpecialdaysBlocks[blockIndex].SpecialDays1.Add(new TimeStampRange(holiday.start, holiday.end));
                    }
                    foreach (var holiday in jsonActuator.holidaySpecialdaysBlocks[blockIndex].publicHolidaysB)
                    {
                        actuatorFile.HolidaySpecialdaysBlocks[blockIndex].SpecialDays2.Add(new TimeStampRange(holiday.start, holiday.end));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the four access-on-card settings into the JSON model.
        /// FromJsonAccessOnCardConfiguration reverses the mapping field for field, so a field added
        /// to one must be added to the other to survive a round trip.
        /// </summary>
        private static bool ToJsonAccessOnCardConfiguration(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            // With no access-on-card section, the JSON property is left as it was, so the section
            // is absent from the output.
            if (actuatorFile.AccessOnCard == null)
            {
                return true;
            }

            jsonActuator.accessOnCard = new JsonAccessOnCard
            {
                accessOnCardNumber = actuatorFile.AccessOnCard.AccessOnCardNumber,
                accessOnCardSite = actuatorFile.AccessOnCard.AccessOnCardSite,
                dataOnCardNumber = actuatorFile.AccessOnCard.DataOnCardNumber,
                numberOfCardsToWrite = actuatorFile.AccessOnCard.NumberOfCardsToWrite
            };
            return true;
        }

        /// <summary>
        /// Mirror of ToJsonAccessOnCardConfiguration; a null JSON section keeps AccessOnCard on the
        /// actuator file untouched.
        /// </summary>
        private static bool FromJsonAccessOnCardConfiguration(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.accessOnCard == null)
            {
                return true;
            }

            actuatorFile.AccessOnCard = new ActuatorAccessOnCard
            {
                AccessOnCardNumber = jsonActuator.accessOnCard.accessOnCardNumber,
                AccessOnCardSite = jsonActuator.accessOnCard.accessOnCardSite,
                DataOnCardNumber = jsonActuator.accessOnCard.dataOnCardNumber,
                NumberOfCardsToWrite = jsonActuator.accessOnCard.numberOfCardsToWrite
            };
            return true;
        }

        /// <summary>
        /// Copies the Apple Wallet settings into the JSON model. Every field passes through
        /// unchanged except TerminalCapabilitiesIdentifier, which goes from its byte-array form to
        /// a string through ConvertToString.
        /// </summary>
        private static bool ToJsonAppleWalletConfiguration(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.AppleWallet == null)
            {
                return true;
            }

            jsonActuator.appleWallet = new JsonAppleWallet
            {
                appleWalletActivated = actuatorFile.AppleWallet.AppleWalletActivated,
                userInteraction = actuatorFile.AppleWallet.UserInteraction,
                terminalType = actuatorFile.AppleWallet.TerminalType,
                terminalSubType = actuatorFile.AppleWallet.TerminalSubType,
                terminalCapabilitiesIdentifier = actuatorFile.AppleWallet.TerminalCapabilitiesIdentifier.ConvertToString(),
                privacyKeyNumber = actuatorFile.AppleWallet.PrivacyKeyNumber,
                authenticationKeyNumber = actuatorFile.AppleWallet.AuthenticationKeyNumber,
                applicationId = actuatorFile.AppleWallet.ApplicationId,
                fileId = actuatorFile.AppleWallet.FileId,
                cidTypeIndex = actuatorFile.AppleWallet.CidTypeIndex,
                cidOffset = actuatorFile.AppleWallet.CidOffset,
                cidLength = actuatorFile.AppleWallet.CidLength
            };
            return true;
        }

        /// <summary>
        /// Inverse of ToJsonAppleWalletConfiguration: TerminalCapabilitiesIdentifier is turned back
        /// into bytes with ConvertToByteArray, and the rest is copied as is. It is skipped entirely
        /// when the JSON has no appleWallet section.
        /// </summary>
        private static bool FromJsonAppleWalletConfiguration(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.appleWallet == null)
            {
                return true;
            }

            actuatorFile.AppleWallet = new ActuatorAppleWallet
            {
                AppleWalletActivated = jsonActuator.appleWallet.appleWalletActivated,
                UserInteraction = jsonActuator.appleWallet.userInteraction,
                TerminalType = jsonActuator.appleWallet.terminalType,
                TerminalSubType = jsonActuator.appleWallet.terminalSubType,
                TerminalCapabilitiesIdentifier = jsonActuator.appleWallet.terminalCapabilitiesIdentifier.ConvertToByteArray(),
                PrivacyKeyNumber = jsonActuator.appleWallet.privacyKeyNumber,
                AuthenticationKeyNumber = jsonActuator.appleWallet.authenticationKeyNumber,
                ApplicationId = jsonActuator.appleWallet.applicationId,
                FileId = jsonActuator.appleWallet.fileId,
                CidTypeIndex = jsonActuator.appleWallet.cidTypeIndex,
                CidOffset = jsonActuator.appleWallet.cidOffset,
                CidLength = jsonActuator.appleWallet.cidLength
            };
            return true;
        }

        /// <summary>
        /// Builds the JSON transponder list from the media file. The list is replaced, not appended
        /// to, so any transponders already on jsonMediaFile are dropped. Each transponder container
        /// produces one JsonTransponder, even when its configuration type does not match its
        /// technology family and its containers list stays empty.
        /// </summary>
        private static bool ToJsonTransponder(MediaFile media, JsonMediaFile jsonMediaFile)
        {
            jsonMediaFile.Transponders = new List<JsonTransponder>();

            foreach (var transponder in media.TransponderContainers)
            {
                var containers = new List<JsonTxpContainer>();
                // SplitMediaTechnology reduces the technology to a family string. The three checks
                // below compare it against "Segment", "DesFire" and "Classic", so a family outside
                // these emits a transponder with no containers.
                var technologyFamily = SplitMediaTechnology(transponder.Technology);
                if (technologyFamily == "Segment")
                {
                    //cast configuration on subtype
                    if (transponder.Configuration is LegicCardConfiguration legicConfig)
                    {
                        // Each segment that is not a lock segment gets its own structure and data
                        // list; AddSegmentParameter fills both from the segment and the
                        // transponder.
                        foreach (var seg in legicConfig.Segments)
                        {
                            var jsonTxpStructur = new JsonTxpSegment();
                            var jsonTxpData = new List<JsonTxpContainerApplication>();

                            // Skip Lock-Segments in Json-File because it has no Data
                            if (seg is LockerLockSegment)
                            {
                                continue;
                            }

                            AddSegmentParameter(jsonTxpStructur, transponder, jsonTxpData, seg);

                            // A segment is written only if AddSegmentParameter produced at least
                            // one data application. A segment with a structure but no data is left
                            // out of the JSON.
                            if (jsonTxpData.Count > 0)
                            {
                                containers.Add(new JsonTxpContainer
                                {
                                    Structure = jsonTxpStructur,
                                    Data = jsonTxpData
                                });
                            }
                        }
                    }
                }
                // DesFire and Classic both expect a MifareCardConfiguration but read different
                // collections from each site: DesFireFiles here and ClassicFiles below.
                if (technologyFamily == "DesFire")
                {
                    //cast configuration on subtype
                    if (transponder.Configuration is MifareCardConfiguration desFireConfig)
                    {
                        foreach (var site in desFireConfig.SiteConfigurations)
                        {
                            // Files are flattened across all sites into one containers list for
                            // the transponder, in site order and then file order.
                            foreach (var file in site.DesFireFiles)
                            {
                                var jsonTxpStructur = new JsonTxpDesFire();
                                var jsonTxpData = new List<JsonTxpContainerApplication>();

                                // Skip Biometric-Files in Json-File because it has no Data
                                if (file is DesFireBiometricFile)
                                {
                                    continue;
                                }

                                // AddFileParameter takes the same arguments for DesFire and
                                // Classic files. The structure object passed in decides which JSON
                                // structure shape is filled.
                                AddFileParameter(jsonTxpStructur, transponder, jsonTxpData, file);

                                if (jsonTxpData.Count > 0)
                                {
                                    containers.Add(new JsonTxpContainer
                                    {
                                        Structure = jsonTxpStructur,
                                        Data = jsonTxpData
                                    });
                                }
                            }
                        }
                    }
                }
                if (technologyFamily == "Classic")
                {
                    //cast configuration on subtype
                    if (transponder.Configuration is MifareCardConfiguration classicConfig)
                    {
                        foreach (var site in classicConfig.SiteConfigurations)
                        {
                            // Unlike the DesFire branch, no file type is skipped here. Every
                            // Classic file goes through AddFileParameter and is kept if it yields
                            // data.
                            foreach (var file in site.ClassicFiles)
                            {
                                var jsonTxpStructur = new JsonTxpClassic();
                                var jsonTxpData = new List<JsonTxpContainerApplication>();

                                AddFileParameter(jsonTxpStructur, transponder, jsonTxpData, file);

                                if (jsonTxpData.Count > 0)
                                {
                                    containers.Add(new JsonTxpContainer
                                    {
                                        Structure = jsonTxpStructur,
                                        Data = jsonTxpData
                                    });
                                }
                            }
                        }
                    }
                }

                // Technology is written as the enum's name via ToString. FromJsonTransponder
                // parses that same string back with ConvertToEnum, so the two must stay
                // consistent.
                jsonMediaFile.Transponders.Add(new JsonTransponder
                {
                    rfStandard = transponder.RfStandard,
                    technology = transponder.Technology.ToString(),
                    containers = containers
                });
            }
            return true;
        }

        /// <summary>
        /// Appends one TransponderContainer per JSON transponder to media.TransponderContainers.
        /// That list must already exist, because it is added to, not created. Each transponder gets
        /// its own MediaDataContext, which the per-technology builder fills while building the
        /// configuration.
        /// </summary>
        private static bool FromJsonTransponder(MediaFile media, JsonMediaFile jsonMediaFile, CardConfiguration cardConfiguration)
        {
            foreach (var transponder in jsonMediaFile.Transponders)
            {
                var techType = transponder.technology.ConvertToEnum<TxpTechnologyType>();
                // Technologies not listed in the switch keep this empty CardConfiguration and the
                // empty data context, so they still appear in the media file.
                CardConfiguration configuration = new CardConfiguration();
                MediaDataContext dataContext = new MediaDataContext();

                switch (techType)
                {
                    // The three LEGIC variants share one builder; MifareClassic and MifarePlus
                    // likewise share the Classic builder below.
                    case TxpTechnologyType.LegicMid:
                    case TxpTechnologyType.LegicAdvantMid:
                    case TxpTechnologyType.LegicPrimeMid:
                        configuration = FromLegicContainer(transponder.containers, dataContext, cardConfiguration);
                        break;
                    case TxpTechnologyType.MifareDesFire:
                        configuration = FromMifareDesFireContainer(transponder.containers, dataContext, cardConfiguration);
                        break;
                    case TxpTechnologyType.MifareClassic:
                    case TxpTechnologyType.MifarePlus:
                        configuration = FromMifareClassicContainer(transponder.containers, dataContext, cardConfiguration);
                        break;
                }

                var transpContainer = new TransponderContainer
                {
                    RfStandard = transponder.rfStandard,
                    Technology = techType,
                    Configuration = configuration,
                    DataContext = dataContext
                };

                // Containers are appended in the order the transponders appear in the JSON.
                media.TransponderContainers.Add(transpContainer);
            }
            return true;
        }

        /// <summary>
        /// Builds a LEGIC card configuration from JSON containers and fills dataContext with the
        /// decoded application data. Each container may carry a Structure with segment parameters
        /// and a Data list. The ApplicationType of each data entry picks which segment type is
        /// created and which part of dataContext is set.
        /// </summary>
        private static LegicCardConfiguration FromLegicContainer(IEnumerable<JsonTxpContainer> containers, MediaDataContext dataContext, CardConfiguration configuration)
        {
            var legicCardConfig = new LegicCardConfiguration();
            legicCardConfig.Segments = new List<BaseSegmentType>();
            // Declared outside both loops, so the segment from an earlier entry stays in this
            // variable until a later entry replaces it.
            BaseSegmentType segment = null;
            foreach (var container in containers)
            {
                JsonTxpSegment jsonTxpSeg = null;
                // Structure is turned into its string form and deserialized as a JsonTxpSegment.
                // Without a Structure, segments are still created below but keep their default
                // parameters.
                if (container.Structure != null)
                {
                    jsonTxpSeg = JsonConvert.DeserializeObject<JsonTxpSegment>(container.Structure.ToString());
                }
                // A container without Data contributes no segment, even if it has a Structure.
                if (container.Data == null)
                {
                    continue;
                }
                foreach (var data in container.Data)
                {
                    if (data.ApplicationType == "identification")
                    {
                        segment = new IdentificationSegment();
                        // Segment parameters are copied only when a structure was read and the
                        // list does not already contain an equal segment, as judged by
                        // List.Contains. The casts require the identification, card-link,
                        // actuator-status and traceback segment types to derive from DataSegment.
                        if (!legicCardConfig.Segments.Contains(segment) && jsonTxpSeg != null)
                        {
                            segment.StampData = jsonTxpSeg.Stamp;
                            ((DataSegment)segment).SegmentEncryption = jsonTxpSeg.SegmentEncryption.ConvertToEnum<SegmentEncryption>();
                            ((DataSegment)segment).WriteReadProtectionKeyLength = jsonTxpSeg.WriteReadConstraint;
                            ((DataSegment)segment).ReadOnlyLength = jsonTxpSeg.ReadOnlyLength;
                            ((DataSegment)segment).IsWholeSegmentReadOnly = jsonTxpSeg.IsReadProtectionActive;
                            ((DataSegment)segment).SegmentDataLength = jsonTxpSeg.DataLength;
                        }
                        if (data.Data != null)
                        {
                            dataContext.Identification = new Identification();
                            var jsonIdentification = JsonConvert.DeserializeObject<JsonIdentification>(data.Data.ToString());
                            // The card ID bytes are copied into a new array with ToArray before
                            // being passed to the CID constructor.
                            dataContext.Identification.CardId = new CID(jsonIdentification.CardId.ToArray(), true);
                        }
                    }
                    if (data.ApplicationType == "cardLink")
                    {
                        segment = new CardLinkSegment();
                        if (!legicCardConfig.Segments.Contains(segment) && jsonTxpSeg != null)
                        {
                            segment.StampData = jsonTxpSeg.Stamp;
                            ((DataSegment)segment).SegmentEncryption = jsonTxpSeg.SegmentEncryption.ConvertToEnum<SegmentEncryption>();
                            ((DataSegment)segment).WriteReadProtectionKeyLength = jsonTxpSeg.WriteReadConstraint;
                            ((DataSegment)segment).ReadOnlyLength = jsonTxpSeg.ReadOnlyLength;
                            ((DataSegment)segment).IsWholeSegmentReadOnly = jsonTxpSeg.IsReadProtectionActive;
                            ((DataSegment)segment).SegmentDataLength = jsonTxpSeg.DataLength;
                        }
                        if (data.Data != null)
                        {
                            // A default CardLinkAccess is set first, so a payload with an
                            // unrecognised CardLinkType, or one that deserializes to null, still
                            // leaves an access object in the context.
                            dataContext.CardLinkAccess = new CardLinkAccess();
                            var jsonCardLink = JsonConvert.DeserializeObject<JsonCardLinkAccess>(data.Data.ToString());

                            // Each recognised CardLinkType sets exactly one of CardLinkAccess,
                            // CardLinkService and CardLinkTemporaryMaster and nulls the other two.
                            // A single entry therefore never leaves two card-link kinds in the
                            // context. Access 1.0 and 1.1 differ only in the DataStructureType
                            // passed to the constructor.
                            if (jsonCardLink != null && jsonCardLink.CardLinkType == "Access_1_0")
                            {
                                dataContext.CardLinkAccess = new CardLinkAccess(DataStructureType.Access_1_0);
                                dataContext.CardLinkService = null;
                                dataContext.CardLinkTemporaryMaster = null;
                                MapCardLinkAccessData(dataContext.CardLinkAccess, jsonCardLink, data);
                            }
                            if (jsonCardLink != null && jsonCardLink.CardLinkType == "Access_1_1")
                            {
                                dataContext.CardLinkAccess = new CardLinkAccess(DataStructureType.Access_1_1);
                                dataContext.CardLinkService = null;
                                dataContext.CardLinkTemporaryMaster = null;
                                MapCardLinkAccessData(dataContext.CardLinkAccess, jsonCardLink, data);
                            }
                            if (jsonCardLink != null && jsonCardLink.CardLinkType == "Service_1_0")
                            {
                                // Service payloads are deserialized a second time from the same
                                // Data as JsonCardLinkService, because here the JsonCardLinkAccess
                                // view is used only to read CardLinkType.
                                var jsonCardLinkService = JsonConvert.DeserializeObject<JsonCardLinkService>(data.Data.ToString());
                                dataContext.CardLinkAccess = null;
                                dataContext.CardLinkService = new CardLinkService(DataStructureType.Service_1_0);
                                dataContext.CardLinkTemporaryMaster = null;

                                MapCardLinkServiceData(dataContext.CardLinkService, jsonCardLinkService);
                            }
                            if (jsonCardLink != null && jsonCardLink.CardLinkType == "Service_1_1")
                            {
                                var jsonCardLinkService = JsonConvert.DeserializeObject<JsonCardLinkService>(data.Data.ToString());
                                dataContext.CardLinkAccess = null;
                                dataContext.CardLinkService = new CardLinkService(DataStructureType.Service_1_1);
                                dataContext.CardLinkTemporaryMaster = null;
                                MapCardLinkServiceData(dataContext.CardLinkService, jsonCardLinkService);
                            }
                            if (jsonCardLink != null && jsonCardLink.CardLinkType == "TemporaryMaster")
                            {
                                // The TemporaryMaster payload is read in the same two steps: the
                                // type comes from the first deserialization and the fields from
                                // this one.
                                var jsonCardLinkTemporaryMaster = JsonConvert.DeserializeObject<JsonCardLinkTemporaryMaster>(data.Data.ToString());
                                dataContext.CardLinkAccess = null;
                                dataContext.CardLinkService = null;
                                dataContext.CardLinkTemporaryMaster = new CardLinkTemporaryMaster();
                                MapCardLinkTemporaryMasterData(dataContext.CardLinkTemporaryMaster, jsonCardLinkTemporaryMaster);
                            }
                        }
                    }
                    if (data.ApplicationType == "actuatorStatus")
                    {
                        segment = new ActuatorStatusSegment();
                        if (!legicCardConfig.Segments.Contains(segment) && jsonTxpSeg != null)
                        {
                            segment.StampData = jsonTxpSeg.Stamp;
                            ((DataSegment)segment).SegmentEncryption = jsonTxpSeg.SegmentEncryption.ConvertToEnum<SegmentEncryption>();
                            ((DataSegment)segment).WriteReadProtectionKeyLength = jsonTxpSeg.WriteReadConstraint;
                            ((DataSegment)segment).ReadOnlyLength = jsonTxpSeg.ReadOnlyLength;
                            ((DataSegment)segment).IsWholeSegmentReadOnly = jsonTxpSeg.IsReadProtectionActive;
                            ((DataSegment)segment).SegmentDataLength = jsonTxpSeg.DataLength;
                        }
                        if (data.Data != null)
                        {
                            var jsonActuatorStatus = JsonConvert.DeserializeObject<List<JsonActuatorStatusEntry>>(data.Data.ToString());
                            dataContext.ActuatorStatus = new ActuatorStatus();
                            // count tracks the position in the JSON list and advances for null
                            // entries too, so each entry keeps its JSON index. For example, [a,
                            // null, b] writes Entries[0] and Entries[2] and leaves Entries[1]
                            // untouched. A JSON list longer than Entries fails on the write.
                            int count = 0;
                            foreach (var jsonEntry in jsonActuatorStatus)
                            {
                                if (jsonEntry != null)
                                {
                                    var entry = new ActuatorStatusEntry();
                                    entry.AdministrationDomain = jsonEntry.AdministrationDomain;
                                    entry.BatteryLow = jsonEntry.IsBatteryLow;
                                    entry.DoorNumber = jsonEntry.DoorNumber;
                                    entry.TracebackFull = jsonEntry.IsTraceBackFull;
                                    entry.EventTime = jsonEntry.EvenDateTime;

                                    dataContext.ActuatorStatus.Entries[count] = entry;
                                }
                                count++;
                            }
                        }
                    }
                    if (data.ApplicationType == "traceBack")
                    {
                        segment = new TracebackSegment();
                        if (!legicCardConfig.Segments.Contains(segment) && jsonTxpSeg != null)
                        {
                            segment.StampData = jsonTxpSeg.Stamp;
                            ((DataSegment)segment).SegmentEncryption = jsonTxpSeg.SegmentEncryption.ConvertToEnum<SegmentEncryption>();
                            ((DataSegment)segment).WriteReadProtectionKeyLength = jsonTxpSeg.WriteReadConstraint;
                            ((DataSegment)segment).ReadOnlyLength = jsonTxpSeg.ReadOnlyLength;
                            ((DataSegment)segment).IsWholeSegmentReadOnly = jsonTxpSeg.IsReadProtectionActive;
                            ((DataSegment)segment).SegmentDataLength = jsonTxpSeg.DataLength;
                        }
                        if (data.Data != null)
                        {
                            var jsonTracebackItem = JsonConvert.DeserializeObject<List<JsonMediaTraceBackEntry>>(data.Data.ToString());
                            dataContext.TracebackItemList = new List<TracebackItem>();
                            // Inserting at index 0 reverses the JSON order: a JSON list [a, b, c]
                            // ends up as [c, b, a] in TracebackItemList.
                            foreach (var jsonTraceback in jsonTracebackItem)
                            {
                                dataContext.TracebackItemList.Insert(0, new TracebackItem
                                {
                                    AdminArea = jsonTraceback.AdministrationDomain,
                                    DoorNumber = (ushort)jsonTraceback.DoorNumber,
                                    Event = jsonTraceback.EventCode,
                                    Timestamp = jsonTraceback.EvenDateTime
                                });
                            }
                        }
                    }

                    // The segment for this entry is added after its data is decoded. Segments are
                    // added per data entry, so a container holding several entries adds a segment
                    // for each.
                    if (segment != null)
                    {
                        legicCardConfig.Segments.Add(segment);
                    }
                }
            }
            // FromJsonTransponder assigns the returned configuration to the new
            // TransponderContainer, while the decoded data has already been written into the
            // caller's dataContext.
            return legicCardConfig;
        }
    }
}

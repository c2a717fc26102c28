/*
 * Copies sections of actuator, traceback and feedback domain objects to and from their JSON
 * counterparts, as private static helpers of the partial JsonConverter class. The methods come in
 * mirrored pairs: a ToJson method reads a domain section and fills the matching field of a JSON
 * object, and a FromJson method rebuilds the domain section from that field. Every method here
 * returns true on every path, and a null source section leaves the target field as it was rather
 * than creating it. Enums travel as their names through ToString and come back through
 * ConvertToEnum; uids, byte arrays and times use the ConvertTo* helpers; timestamps are cast
 * between the domain type and DateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.FeedbackFile;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.TraceBackFile;
using Symelor.Shared.Common.Timing;
using Symelor.Shared.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
// ReSharper disable AssignNullToNotNullAttribute

namespace Symelor.Garlenor.FileHandler.Converter.Json
{
    public partial class JsonConverter
    {
        #region Support Methods

        /// <summary>
        /// Builds the JSON Mifare configuration in two levels, search groups and their search
        /// entries. Output arrays keep the source lengths and positions, so searchGroups[i] always
        /// corresponds to SearchGroups[i], and the same holds for the entries inside each group.
        /// </summary>
        private static bool ToJsonMifareConfiguration(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.MifareConfiguration == null)
            {
                return true; // nothing to do
            }

            // Created before the SearchGroups check, so a configuration with null SearchGroups
            // still yields an object whose searchGroups stays null. FromJsonMifareConfiguration
            // maps that back to a configuration with null SearchGroups, so the section's presence
            // survives a round trip.
            jsonActuator.mifareConfiguration = new JsonMifareConfiguration();

            if (actuatorFile.MifareConfiguration.SearchGroups == null)
            {
                return true; // nothing to do
            }

            jsonActuator.mifareConfiguration.searchGroups = new JsonMifareSearchGroup[actuatorFile.MifareConfiguration.SearchGroups.Length];
            for (var searchGroupCount = 0; searchGroupCount < actuatorFile.MifareConfiguration.SearchGroups.Length; searchGroupCount++)
            {
                var searchGroup = actuatorFile.MifareConfiguration.SearchGroups[searchGroupCount];
                // UsedKey is written as its enum name and read back by
                // ConvertToEnum<KeyAssignment>. SiteKeyPriority goes out through ConvertToString
                // and comes back through ConvertToByteArray.
                var jSearchGroup = new JsonMifareSearchGroup
                {
                    usedKey = searchGroup.UsedKey.ToString(),
                    siteKeyPriority = searchGroup.SiteKeyPriority.ConvertToString()
                };
                // Stored in the array before its entries are filled. Because jSearchGroup is a
                // reference to the same object, the searchEntries assigned below are still seen
                // through the array.
                jsonActuator.mifareConfiguration.searchGroups[searchGroupCount] = jSearchGroup;
                // A group with null SearchEntries keeps searchEntries null rather than empty, and
                // the reverse method preserves that difference.
                if (searchGroup.SearchEntries != null)
                {
                    jSearchGroup.searchEntries = new JsonMifareSearchEntry[searchGroup.SearchEntries.Length];
                    for (var searchEntryCount = 0; searchEntryCount < searchGroup.SearchEntries.Length; searchEntryCount++)
                    {
                        var searchEntry = searchGroup.SearchEntries[searchEntryCount];
                        // A null entry leaves a null slot at the same index instead of compacting
                        // the array. For example, entries [A, null, B] become [jA, null, jB], so
                        // positions match the source.
                        if (searchEntry == null) continue;
                        jSearchGroup.searchEntries[searchEntryCount] = new JsonMifareSearchEntry
                        {
                            applicationIndex = searchEntry.ApplicationIndex,
                            desFireApplicationId = searchEntry.DesFireApplicationId,
                            desFireFileId = searchEntry.DesFireFileId,
                            classicApplicationId = searchEntry.ClassicApplicationId,
                            classicMadLessBitField = searchEntry.ClassicMadLessBitField.ConvertToString()
                        };
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reverse of ToJsonMifareConfiguration, with the same rules. A null JSON section leaves
        /// MifareConfiguration untouched, null searchGroups gives an empty configuration, and null
        /// entries keep their slots.
        /// </summary>
        private static bool FromJsonMifareConfiguration(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.mifareConfiguration == null)
            {
                return true; // Nothing to do
            }

            actuatorFile.MifareConfiguration = new ActuatorMifareConfiguration();
            if (jsonActuator.mifareConfiguration.searchGroups == null)
            {
                return true; // Nothing to do
            }

            // The array is sized to the JSON group count and filled by index, so group order and
            // count are kept exactly.
            actuatorFile.MifareConfiguration.SearchGroups = new ActuatorMifareSearchGroup[jsonActuator.mifareConfiguration.searchGroups.Length];
            for (var searchGroupCount = 0; searchGroupCount < jsonActuator.mifareConfiguration.searchGroups.Length; searchGroupCount++)
            {
                var jSearchGroup = jsonActuator.mifareConfiguration.searchGroups[searchGroupCount];
                var searchGroup = new ActuatorMifareSearchGroup
                {
                    UsedKey = jSearchGroup.usedKey.ConvertToEnum<KeyAssignment>(),
                    SiteKeyPriority = jSearchGroup.siteKeyPriority.ConvertToByteArray()
                };
                actuatorFile.MifareConfiguration.SearchGroups[searchGroupCount] = searchGroup;
                if (jSearchGroup.searchEntries != null)
                {
                    searchGroup.SearchEntries = new ActuatorMifareSearchEntry[jSearchGroup.searchEntries.Length];
                    for (var searchEntryCount = 0; searchEntryCount < jSearchGroup.searchEntries.Length; searchEntryCount++)
                    {
                        var jSearchEntry = jSearchGroup.searchEntries[searchEntryCount];
                        // Skipping here leaves SearchEntries[searchEntryCount] at its default
                        // null, which mirrors the null slot written by ToJsonMifareConfiguration.
                        if (jSearchEntry == null) continue;
                        searchGroup.SearchEntries[searchEntryCount] = new ActuatorMifareSearchEntry
                        {
                            ApplicationIndex = jSearchEntry.applicationIndex,
                            DesFireApplicationId = jSearchEntry.desFireApplicationId,
                            DesFireFileId = jSearchEntry.desFireFileId,
                            ClassicApplicationId = jSearchEntry.classicApplicationId,
                            ClassicMadLessBitField = jSearchEntry.classicMadLessBitField.ConvertToByteArray()
                        };
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Converts each traceback entry in list order. Null Entries leaves traceBacks untouched,
        /// while an empty Entries list gives an empty JSON list.
        /// </summary>
        private static bool ToJsonTraceBacks(ActuatorTraceback traceBackFile, JsonTraceBack jsonTraceBack)
        {
            if (traceBackFile.Entries == null)
            {
                return true; // nothing to do
            }

            jsonTraceBack.traceBacks = new List<JsonTraceBackEntry>();
            foreach (var traceBack in traceBackFile.Entries)
            {
                // The timestamp is converted by an explicit cast to DateTime, and
                // FromJsonTraceBacks casts it back to TimeStamp. The five flags are read as
                // separate properties here but are folded back into a single AdditionalEventInfo
                // value on the way in.
                jsonTraceBack.traceBacks.Add(new JsonTraceBackEntry
                {
                    eventCode = traceBack.EventCode,
                    dateTime = (DateTime) traceBack.DateTime,
                    uid = traceBack.Uid.ConvertToString(),
                    mediaTechnology = traceBack.MediaTechnology,
                    source = traceBack.Source.ToString(),
                    isBatteryLow = traceBack.IsBatteryLow,
                    hasClockError = traceBack.HasClockError,
                    isBoltOpen = traceBack.IsBoltOpen,
                    isWithPin = traceBack.IsWithPin,
                    isPinPadBatteryLow = traceBack.IsPinPadBatteryLow
                });
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the traceback entries in JSON order. The uid goes through ConvertToUid and the
        /// source through ConvertToEnum&lt;ActuatorTracebackSource&gt;.
        /// </summary>
        private static bool FromJsonTraceBacks(JsonTraceBack jsonTraceBack, ActuatorTraceback traceBackFile)
        {
            if (jsonTraceBack.traceBacks == null)
            {
                return true; // nothing to do
            }

            traceBackFile.Entries = new List<ActuatorTracebackEntry>();
            foreach (var jsonTraceBackEntry in jsonTraceBack.traceBacks)
            {
                traceBackFile.Entries.Add(new ActuatorTracebackEntry
                {
                    EventCode = jsonTraceBackEntry.eventCode,
                    DateTime = (TimeStamp) jsonTraceBackEntry.dateTime,
                    Uid = jsonTraceBackEntry.uid.ConvertToUid(),
                    MediaTechnology = jsonTraceBackEntry.mediaTechnology,
                    Source = jsonTraceBackEntry.source.ConvertToEnum<ActuatorTracebackSource>(),
                    AdditionalEventInfo =
                        (AdditionalEventInfo) (
                            (jsonTraceBackEntry.isBatteryLow ? (int) AdditionalEventInfo.BatteryLow : 0) |
                            (jsonTraceBackEntry.hasClockError ? (int) AdditionalEventInfo.ClockError : 0) |
                            (jsonTraceBackEntry.isBoltOpen.HasValue ? (jsonTraceBackEntry.isBoltOpen.Value ? (int) AdditionalEventInfo.BoltOpen : 0) : 0) |
                            (jsonTraceBackEntry.isWithPin ? (int) AdditionalEventInfo.PinRequired : 0) |
                            (jsonTraceBackEntry.isPinPadBatteryLow ? (int) AdditionalEventInfo.ExternalDeviceBatteryLow : 0)
                        )
                });
            }
            return true;
        }

        /// <summary>
        /// Writes each card link update feedback in order. The uid goes through ConvertToString,
        /// UidType and Status are written as enum names, and the hash is copied as is. A null list
        /// leaves cardLinkUpdateFeedbacks untouched.
        /// </summary>
        private static bool ToJsonFeedbacks(ActuatorFeedback feedbackFile, JsonFeedback jsonFeedback)
        {
            if (feedbackFile.CardLinkUpdateFeedbacks == null)
            {
                return true; // nothing to do
            }

            jsonFeedback.cardLinkUpdateFeedbacks = new List<JsonCardLinkUpdateFeedback>();
            foreach (var feedBackEntry in feedbackFile.CardLinkUpdateFeedbacks)
            {
                jsonFeedback.cardLinkUpdateFeedbacks.Add(new JsonCardLinkUpdateFeedback
                {
                    uid = feedBackEntry.Uid.ConvertToString(),
                    uidType = feedBackEntry.UidType.ToString(),
                    dateTime = (DateTime) feedBackEntry.DateTime,
                    status = feedBackEntry.Status.ToString(),
                    hash = feedBackEntry.Hash
                });
            }
            return true;
        }

        /// <summary>
        /// Mirror of ToJsonFeedbacks. The enum names are parsed back with
        /// ConvertToEnum&lt;UidType&gt; and ConvertToEnum&lt;CardLinkUpdateStatus&gt;, and the
        /// DateTime is cast to TimeStamp.
        /// </summary>
        private static bool FromJsonFeedbacks(JsonFeedback jsonFeedback, ActuatorFeedback feedbackFile)
        {
            if (jsonFeedback.cardLinkUpdateFeedbacks == null)
            {
                return true; // nothing to do
            }

            feedbackFile.CardLinkUpdateFeedbacks = new List<ActuatorCardLinkUpdateFeedback>();
            foreach (var jsonCardLinkUpdateFeedback in jsonFeedback.cardLinkUpdateFeedbacks)
            {
                feedbackFile.CardLinkUpdateFeedbacks.Add(new ActuatorCardLinkUpdateFeedback
                {
                    Uid = jsonCardLinkUpdateFeedback.uid.ConvertToUid(),
                    UidType = jsonCardLinkUpdateFeedback.uidType.ConvertToEnum<UidType>(),
                    DateTime = (TimeStamp) jsonCardLinkUpdateFeedback.dateTime,
                    Status = jsonCardLinkUpdateFeedback.status.ConvertToEnum<CardLinkUpdateStatus>(),
                    Hash = jsonCardLinkUpdateFeedback.hash
                });
            }
            return true;
        }

        /// <summary>
        /// Only InstallationCode is carried over, so the JSON ZigBee object holds nothing beyond
        /// that value.
        /// </summary>
        private static bool ToJsonZigBee(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.ZigBee == null)
            {
                return true; // Nothing to do
            }

            jsonActuator.zigBee = new JsonZigBee
            {
                installationCode = actuatorFile.ZigBee.InstallationCode
            };

            return true;
        }

        /// <summary>
        /// Reverse of ToJsonZigBee. It creates a new ActuatorZigBee only when the JSON section
        /// exists.
        /// </summary>
        private static bool FromJsonZigBee(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.zigBee == null)
            {
                return true; // nothing to do
            }

            actuatorFile.ZigBee = new ActuatorZigBee
            {
                InstallationCode = jsonActuator.zigBee.installationCode
            };
            return true;
        }

        /// <summary>
        /// Copies the OSS site, door and unlock time values one to one.
        /// </summary>
        private static bool ToJsonOss(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.Oss == null)
            {
                return true; // Nothing to do
            }

            jsonActuator.oss = new JsonOss
            {
                siteId = actuatorFile.Oss.SiteId,
                doorNumber = actuatorFile.Oss.DoorNumber,
                defaultUnlockTime = actuatorFile.Oss.DefaultUnlockTime,
                extendedUnlockTime = actuatorFile.Oss.ExtendedUnlockTime,
                doorGroups = new List<ushort>(actuatorFile.Oss.DoorGroups)
            };

            return true;
        }

        /// <summary>
        /// Scalar OSS values are set in the initializer, and door groups are then added one at a
        /// time through AddDoorGroup instead of assigning a list. A null doorGroups list leaves the
        /// new Oss with no door groups added.
        /// </summary>
        private static bool FromJsonOss(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.oss == null)
            {
                return true; // nothing to do
            }

            actuatorFile.Oss = new ActuatorOss
            {
                SiteId = jsonActuator.oss.siteId,
                DoorNumber = jsonActuator.oss.doorNumber,
                DefaultUnlockTime = jsonActuator.oss.defaultUnlockTime,
                ExtendedUnlockTime = jsonActuator.oss.extendedUnlockTime
            };

            if (jsonActuator.oss.doorGroups != null)
            {
                foreach (var doorGroupNumber in jsonActuator.oss.doorGroups)
                {
                    actuatorFile.Oss.AddDoorGroup(doorGroupNumber);
                }
            }

            return true;
        }

        /// <summary>
        /// Converts each multi-output whitelist entry, with its uid, uid type and master media
        /// index, plus its list of outputs.
        /// </summary>
        private static bool ToJsonWhitelistMultiOutput(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.UserMediasMultiOutput == null)
            {
                return true; // nothing to do
            }

            jsonActuator.whitelistMultiOutput = new List<JsonWhitelistEntryMultiOutput>();
            foreach (var actuatorUserMediaMultiOutput in actuatorFile.UserMediasMultiOutput)
            {
                var jsonWhitelistEntryMultiOutput = new JsonWhitelistEntryMultiOutput
                {
                    uid = actuatorUserMediaMultiOutput.Uid.ConvertToString(),
                    uidType = actuatorUserMediaMultiOutput.UidType.ToString(),
                    masterMediaIndex = actuatorUserMediaMultiOutput.MasterMediaIndex
                };

                // Null Outputs stays null in JSON and an empty list stays empty, so the reverse
                // method can tell the two apart.
                if (actuatorUserMediaMultiOutput.Outputs != null)
                {
                    jsonWhitelistEntryMultiOutput.Outputs = new List<JsonActuatorOutput>();
                    foreach (var output in actuatorUserMediaMultiOutput.Outputs)
                    {
                        jsonWhitelistEntryMultiOutput.Outputs.Add(new JsonActuatorOutput
                        {
                            outputNumber = output.OutputNumber,
                            isActive = output.IsActive,
                            isOfficeIndividualActive = output.IsOfficeIndividualActive,
                            timeProfileIndex = output.TimeProfileIndex
                        });
                    }
                }
                // Each entry is added only after its outputs are filled, so the JSON list keeps
                // the source order.
                jsonActuator.whitelistMultiOutput.Add(jsonWhitelistEntryMultiOutput);
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the multi-output whitelist in JSON order. Unlike the time profile and output
        /// configuration readers, an empty JSON list here still produces an empty domain list.
        /// </summary>
        private static bool FromJsonWhitelistMultiOutput(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.whitelistMultiOutput == null)
            {
                return true; // nothing to do
            }

            actuatorFile.UserMediasMultiOutput = new List<ActuatorUserMediaMultiOutput>();
            foreach (var jsonWhitelistMultiOutput in jsonActuator.whitelistMultiOutput)
            {
                var entry = new ActuatorUserMediaMultiOutput
                {
                    Uid = jsonWhitelistMultiOutput.uid.ConvertToUid(),
                    UidType = jsonWhitelistMultiOutput.uidType.ConvertToEnum<UidType>(),
                    MasterMediaIndex = jsonWhitelistMultiOutput.masterMediaIndex
                };
                if (jsonWhitelistMultiOutput.Outputs != null)
                {
                    entry.Outputs = new List<ActuatorUserMediaOutput>();
                    foreach (var jsonOutput in jsonWhitelistMultiOutput.Outputs)
                    {
                        entry.Outputs.Add(new ActuatorUserMediaOutput
                        {
                            OutputNumber = jsonOutput.outputNumber,
                            IsActive = jsonOutput.isActive,
                            IsOfficeIndividualActive = jsonOutput.isOfficeIndividualActive,
                            TimeProfileIndex = jsonOutput.timeProfileIndex
                        });
                    }
                }
                actuatorFile.UserMediasMultiOutput.Add(entry);
            }
            return true;
        }

        /// <summary>
        /// Turns the output configuration array into a list. Positions are lost, but OutputNumber
        /// is kept, so FromJsonOutputConfiguration can put each entry back in its slot.
        /// </summary>
        private static bool ToJsonOutputConfiguration(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.OutputConfigurations == null)
            {
                return true; // nothing to do
            }

            jsonActuator.outputConfigurations = new List<JsonOutputConfiguration>();
            foreach (var outputConfiguration in actuatorFile.OutputConfigurations)
            {
                // Null array slots are dropped, so the list holds only configured outputs. For
                // example, [c0, null, c2] becomes [c0, c2].
                if (outputConfiguration == null) continue;
                jsonActuator.outputConfigurations.Add(new JsonOutputConfiguration
                {
                    OutputNumber = outputConfiguration.OutputNumber,
                    TimeProFunction = outputConfiguration.TimeProFunction.ToString(),
                    TimeProActivation = outputConfiguration.TimeProActivation.ToString(),
                    TimeProTimeProfileIndex = outputConfiguration.TimeProTimeProfileIndex,
                    HolidaySpecialDayBlockIndex = outputConfiguration.HolidaySpecialDayBlockIndex
                });
            }
            return true;
        }

        /// <summary>
        /// Rebuilds a sparse array indexed by OutputNumber. A null or empty JSON list leaves
        /// OutputConfigurations untouched instead of producing an empty array.
        /// </summary>
        private static bool FromJsonOutputConfiguration(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.outputConfigurations == null || jsonActuator.outputConfigurations.Count <= 0)
            {
                return true; // nothing to do
            }

            // The array size is the highest OutputNumber plus one. For example, outputs numbered
            // 0, 2 and 5 give entryCount 6, with slots 1, 3 and 4 left null.
            var entryCount = jsonActuator.outputConfigurations.Max(outputConfig => outputConfig.OutputNumber) + 1;
            actuatorFile.OutputConfigurations = new ActuatorOutputConfiguration[entryCount];
            for (var count = 0; count < entryCount; count++)
            {
                // Each slot is looked up with a linear search, so the cost is entryCount times the
                // list length. If two entries share an OutputNumber, FirstOrDefault keeps the
                // first one in list order and drops the later ones.
                var outputConfigurationJson = jsonActuator.outputConfigurations.FirstOrDefault(outputConfig => outputConfig != null && outputConfig.OutputNumber == count);
                if (outputConfigurationJson != null)
                {
                    actuatorFile.OutputConfigurations[count] = new ActuatorOutputConfiguration
                    {
                        OutputNumber = outputConfigurationJson.OutputNumber,
                        TimeProFunction = outputConfigurationJson.TimeProFunction.ConvertToEnum<TimeProFunction>(),
                        TimeProActivation = outputConfigurationJson.TimeProActivation.ConvertToEnum<TimeProActivation>(),
                        TimeProTimeProfileIndex = outputConfigurationJson.TimeProTimeProfileIndex,
                        HolidaySpecialDayBlockIndex = outputConfigurationJson.HolidaySpecialDayBlockIndex
                    };
                }
            }
            return true;
        }

        /// <summary>
        /// Converts each time profile with its index and version name, plus its time windows. A
        /// null list leaves timeProTimeProfiles untouched.
        /// </summary>
        private static bool ToJsonTimeProTimeProfiles(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.TimeProTimeProfiles == null)
            {
                return true;
            }

            jsonActuator.timeProTimeProfiles = new List<JsonTimeProfile>();
            foreach (var timeProfile in actuatorFile.TimeProTimeProfiles)
            {
                var jsonTimeProfile = new JsonTimeProfile
                {
                    index = timeProfile.Index,
                    version = timeProfile.Version.ToString()
                };
                if (timeProfile.TimeWindows != null)
                {
                    jsonTimeProfile.timeWindows = new List<JsonTimeWindow>();
                    foreach (var timeWindow in timeProfile.TimeWindows)
                    {
                        // Start and end times of the range are converted separately through
                        // ConvertToString. Day types and weekdays are written as enum text.
                        jsonTimeProfile.timeWindows.Add(new JsonTimeWindow
                        {
                            index = timeWindow.Index,
                            startTime = timeWindow.StartEndTime.StartTime.ConvertToString(),
                            endTime = timeWindow.StartEndTime.EndTime.ConvertToString(),
                            dayTypes = timeWindow.DayTypes.ToString(),
                            weekdays = timeWindow.Weekdays.ToString()
                        });
                    }
                }
                jsonActuator.timeProTimeProfiles.Add(jsonTimeProfile);
            }
            return true;
        }

        /// <summary>
        /// A null or empty JSON list leaves TimeProTimeProfiles untouched, so an empty list in JSON
        /// does not turn into an empty domain list.
        /// </summary>
        private static bool FromJsonTimeProTimeProfiles(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.timeProTimeProfiles == null || jsonActuator.timeProTimeProfiles.Count <= 0)
            {
                return true;
            }
            if (jsonActuator.timeProTimeProfiles != null)
            {
                // Profiles are collected in a local list that is assigned only after all of them
                // are converted. If a conversion throws partway through,
                // actuatorFile.TimeProTimeProfiles keeps its earlier value.
                var entries = new List<ActuatorTimeProfile>();
                foreach (var jsonTimeProfile in jsonActuator.timeProTimeProfiles)
                {
                    var entry = new ActuatorTimeProfile
                    {
                        Index = jsonTimeProfile.index,
                        Version = jsonTimeProfile.version.ConvertToEnum<SystemVersion>()
                    };
                    if (jsonTimeProfile.timeWindows != null)
                    {
                        entry.TimeWindows = new List<ActuatorTimeWindow>();
                        foreach (var jsonTimeWindow in jsonTimeProfile.timeWindows)
                        {
                            entry.TimeWindows.Add(new ActuatorTimeWindow
                            {
                                Index = jsonTimeWindow.index,
                                StartEndTime = new TimeRange(
                                    jsonTimeWindow.startTime.ConvertToTime(),
                                    jsonTimeWindow.endTime.ConvertToTime()),
                                DayTypes = jsonTimeWindow.dayTypes.ConvertToEnum<DayType>(),
                                Weekdays = jsonTimeWindow.weekdays.ConvertToEnum<DaysOfWeek>()
                            });
                        }
                    }
                    entries.Add(entry);
                }
                actuatorFile.TimeProTimeProfiles = entries;
            }
            return true;
        }

        /// <summary>
        /// Always produces a fixed array of 14 blocks, whatever the source length. Missing
        /// positions and null blocks become null slots, and source blocks past index 13 are
        /// dropped. For example, three source blocks fill slots 0 to 2 and leave 3 to 13 null.
        /// </summary>
        private static bool ToJsonHolidaySpecialdaysBlocks(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.HolidaySpecialdaysBlocks == null)
            {
                return true;
            }
            jsonActuator.holidaySpecialdaysBlocks = new JsonHolidaySpecialdaysBlock[14];
            for (var blockCount = 0; blockCount < 14; blockCount++)
            {
                if (actuatorFile.HolidaySpecialdaysBlocks.Length > blockCount && actuatorFile.HolidaySpecialdaysBlocks[blockCount] != null)
                {
                    // All three lists are created even when the source collections are empty, so a
                    // block that exists always has non-null lists in JSON.
                    jsonActuator.holidaySpecialdaysBlocks[blockCount] = new JsonHolidaySpecialdaysBlock
                    {
                        holidays = new List<JsonDateTimeRange>(),
                        publicHolidaysA = new List<JsonDateTimeRange>(),
                        publicHolidaysB = new List<JsonDateTimeRange>()
                    };
                    // Each holiday range is converted by casting its start and end timestamps to
                    // DateTime.
                    foreach (var dateTimeRange in actuatorFile.HolidaySpecialdaysBlocks[blockCount].Holidays)
                    {
                        jsonActuator.holidaySpecialdaysBlocks[blockCount].holidays.Add(new JsonDateTimeRange
                        {
                            start = (DateTime) dateTimeRange.StartTimeStamp,
                            end = (DateTime) dateTimeRange.EndTimeStamp
                        });
                    }
                    // SpecialDays1 is written to publicHolidaysA.
                    foreach (var specialDay in actuatorFile.HolidaySpecialdaysBlocks[blockCount].SpecialDays1)
                    {
                        jsonActuator.holidaySpecialdaysBlocks[blockCount].publicHolidaysA.Add(new JsonDateTimeRange
                        {
                            start = (DateTime) specialDay.StartTimeStamp,
                            end = (DateTime) specialDay.EndTimeStamp
                        });
                    }
                    // SpecialDays2 is written to publicHolidaysB.
                    foreach (var specialDay in actuatorFile.HolidaySpecialdaysBlocks[blockCount].SpecialDays2)
                    {
                        jsonActuator.holidaySpecialdaysBlocks[blockCount].publicHolidaysB.Add(new JsonDateTimeRange
                        {
                            start = (DateTime) specialDay.StartTimeStamp,
                            end = (DateTime) specialDay.EndTimeStamp
                        });
                    }
                }
            }
            return true;
        }

        #endregion
    }
}

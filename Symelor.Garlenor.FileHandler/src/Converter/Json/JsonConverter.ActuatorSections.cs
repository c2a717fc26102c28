/*
 * Copies the actuator file to and from its JSON form one section at a time, as pairs of methods:
 * each ToJson method reads ActuatorFile and fills JsonActuator, and each FromJson method reads
 * JsonActuator and fills ActuatorFile. Enums come back through ConvertToEnum or
 * ConvertToNullableEnum, UIDs and byte arrays through the Convert* text helpers, and timestamps by
 * casts between TimeStamp and DateTime. A section that is present replaces the matching actuator
 * object or list as a whole rather than merging with it. Every section method returns true on all
 * its paths, and the pairs share no state beyond the two objects passed in.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.FileHandler.Converter.Json.BaseTypeConverter;
using Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.FileHandler.Converter.Json
{
    /// <summary>
    /// The section pairs of the actuator JSON file that the other parts call: each ToJson method
    /// leaves its JSON section unset when the source is null, and each FromJson method leaves the
    /// actuator file untouched when the JSON section is missing. Enums are written by name.
    /// </summary>
    public partial class JsonConverter
    {
        #region Whitelist, master medias, blacklist

        /// <summary>
        /// Builds one whitelist entry for each UserMedias entry, in list order, so the JSON list
        /// has the same count and order as the source. An empty UserMedias list gives an empty
        /// whitelist rather than a missing one, and FromJsonWhitelist reads that back as an empty
        /// list instead of leaving the actuator file alone. Entries are dereferenced without a
        /// check, so the list must hold no null entries.
        /// </summary>
        private static bool ToJsonWhitelist(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.UserMedias == null)
            {
                return true; // nothing to do
            }

            // A new list is made on each call, so a second call replaces the whitelist instead of
            // appending to it.
            jsonActuator.whitelist = new List<JsonWhitelistEntry>();
            foreach (var userMedia in actuatorFile.UserMedias)
            {
                jsonActuator.whitelist.Add(new JsonWhitelistEntry
                {
                    uid = userMedia.Uid.ConvertToString(),
                    timeProfileIndex = userMedia.TimeProfileIndex,
                    masterMediaIndex = userMedia.MasterMediaIndex,
                    uidType = userMedia.UidType.ToString(),
                    isOfficeIndividualActive = userMedia.IsOfficeIndividualActive,
                    isEnhancedAuthorizationActive = userMedia.IsEnhancedAuthorizationActive
                });
            }

            return true;
        }

        /// <summary>
        /// Reverses ToJsonWhitelist field by field: the uid text goes back through ConvertToUid and
        /// the uidType name through ConvertToEnum&lt;UidType&gt;. The name that ToJson wrote with
        /// ToString must therefore still be a member name of UidType for the entry to come back as
        /// written.
        /// </summary>
        private static bool FromJsonWhitelist(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.whitelist == null)
            {
                return true; // nothing to do
            }

            // Any user medias the actuator file held before are dropped here; entries are not
            // matched or merged by UID.
            actuatorFile.UserMedias = new List<ActuatorUserMedia>();
            foreach (var jsonEntry in jsonActuator.whitelist)
            {
                actuatorFile.UserMedias.Add(new ActuatorUserMedia
                {
                    Uid = jsonEntry.uid.ConvertToUid(),
                    TimeProfileIndex = jsonEntry.timeProfileIndex,
                    MasterMediaIndex = jsonEntry.masterMediaIndex,
                    UidType = jsonEntry.uidType.ConvertToEnum<UidType>(),
                    IsOfficeIndividualActive = jsonEntry.isOfficeIndividualActive,
                    IsEnhancedAuthorizationActive = jsonEntry.isEnhancedAuthorizationActive
                });
            }

            return true;
        }

        /// <summary>
        /// MasterMediaBs is written under the JSON name masterMedias, and each entry carries only
        /// its uid text and index, in the source order.
        /// </summary>
        private static bool ToJsonMasterMedias(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.MasterMediaBs == null)
            {
                return true; // nothing to do
            }

            jsonActuator.masterMedias = new List<JsonMasterMediaEntry>();
            foreach (var masterMedia in actuatorFile.MasterMediaBs)
            {
                jsonActuator.masterMedias.Add(new JsonMasterMediaEntry
                {
                    uid = masterMedia.Uid.ConvertToString(),
                    index = masterMedia.Index
                });
            }

            return true;
        }

        /// <summary>
        /// Replaces MasterMediaBs with a new list built from masterMedias in JSON order, so the
        /// index values come back exactly as written and are not renumbered by position.
        /// </summary>
        private static bool FromJsonMasterMedias(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.masterMedias == null)
            {
                return true; // nothing to do
            }

            actuatorFile.MasterMediaBs = new List<ActuatorMasterMediaB>();
            foreach (var jsonEntry in jsonActuator.masterMedias)
            {
                actuatorFile.MasterMediaBs.Add(new ActuatorMasterMediaB
                {
                    Uid = jsonEntry.uid.ConvertToUid(),
                    Index = jsonEntry.index
                });
            }

            return true;
        }

        /// <summary>
        /// Expires is a nullable TimeStamp cast to DateTime?; under the lifted conversion a
        /// blacklist entry without an expiry keeps a null expires instead of getting a date.
        /// </summary>
        private static bool ToJsonBlacklist(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.Blacklist == null)
            {
                return true; // nothing to do
            }

            jsonActuator.blacklist = new List<JsonBlacklistEntry>();
            foreach (var blacklistEntry in actuatorFile.Blacklist)
            {
                jsonActuator.blacklist.Add(new JsonBlacklistEntry
                {
                    uid = blacklistEntry.Uid.ConvertToString(),
                    uidType = blacklistEntry.UidType.ToString(),
                    expires = (DateTime?)blacklistEntry.Expires
                });
            }

            return true;
        }

        /// <summary>
        /// The reverse cast DateTime? to TimeStamp? keeps a missing expiry as null, so an entry
        /// that never expires still reads back without one.
        /// </summary>
        private static bool FromJsonBlacklist(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.blacklist == null)
            {
                return true; // nothing to do
            }

            actuatorFile.Blacklist = new List<ActuatorBlacklistEntry>();
            foreach (var jsonEntry in jsonActuator.blacklist)
            {
                actuatorFile.Blacklist.Add(new ActuatorBlacklistEntry
                {
                    Uid = jsonEntry.uid.ConvertToUid(),
                    UidType = jsonEntry.uidType.ConvertToEnum<UidType>(),
                    Expires = (TimeStamp?)jsonEntry.expires
                });
            }

            return true;
        }

        #endregion

        #region Time info, S-module, misc

        /// <summary>
        /// Unlike the other ToJson methods, this one always creates timeInfo, even when every
        /// source part is null; the four lists then come out null through the helpers, and timePro
        /// and timeZone stay unset. Holidays, SpecialDays1 and SpecialDays2 are written as
        /// holidays, publicHolidaysA and publicHolidaysB.
        /// </summary>
        private static bool ToJsonTimeInfo(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            jsonActuator.timeInfo = new JsonTimeInfo
            {
                timeProfiles = ToJsonTimeProfiles(actuatorFile.TimeProfiles),
                holidays = ToJsonDateTimeRanges(actuatorFile.Holidays),
                publicHolidaysA = ToJsonDateTimeRanges(actuatorFile.SpecialDays1),
                publicHolidaysB = ToJsonDateTimeRanges(actuatorFile.SpecialDays2)
            };

            // Activation is nullable and is written with ?.ToString(), so a missing activation
            // stays null in JSON rather than becoming empty text; ConvertToNullableEnum reads it
            // back. The time windows use the same helper as the time profiles.
            var timePro = actuatorFile.TimePro;
            if (timePro != null)
            {
                jsonActuator.timeInfo.timePro = new JsonTimePro
                {
                    function = timePro.Function.ToString(),
                    activation = timePro.Activation?.ToString(),
                    deactivationTime = timePro.DeactivationTime,
                    officeSettings = timePro.OfficeSettings.ToString(),
                    timeWindowsVersion = timePro.TimeWindowsVersion.ToString(),
                    timeWindows = ToJsonTimeWindows(timePro.TimeWindows)
                };
            }

            // All four daylight saving fields are written whatever DaylightSavingTimeType holds:
            // the two rules go through ToJsonDaylightSavingTimeRule, and the two fixed timestamps
            // are cast to DateTime?, where a null stays null.
            var timeZone = actuatorFile.TimeZone;
            if (timeZone != null)
            {
                jsonActuator.timeInfo.timeZone = new JsonTimeZone
                {
                    daylightSavingTimeType = timeZone.DaylightSavingTimeType.ToString(),
                    timeZoneId = timeZone.TimeZoneId,
                    utcOffset = timeZone.UtcOffset,
                    startDaylightSavingTimeRule = ToJsonDaylightSavingTimeRule(timeZone.StartDaylightSavingTimeRule),
                    endDaylightSavingTimeRule = ToJsonDaylightSavingTimeRule(timeZone.EndDaylightSavingTimeRule),
                    startDaylightTimeFixed = (DateTime?)timeZone.StartDaylightTimeFixed,
                    endDaylightTimeFixed = (DateTime?)timeZone.EndDaylightTimeFixed
                };
            }

            return true;
        }

        /// <summary>
        /// Each member of timeInfo is checked on its own, so JSON that has holidays but no
        /// timeProfiles replaces Holidays and keeps the TimeProfiles already in the actuator file.
        /// </summary>
        private static bool FromJsonTimeInfo(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            var timeInfo = jsonActuator.timeInfo;
            if (timeInfo == null)
            {
                return true; // nothing to do
            }

            // The profiles are built here inline, one per JSON entry in order, with their version
            // parsed as SystemVersion; a profile without timeWindows gets null windows from
            // FromJsonTimeWindows.
            if (timeInfo.timeProfiles != null)
            {
                actuatorFile.TimeProfiles = new List<ActuatorTimeProfile>();
                foreach (var jsonTimeProfile in timeInfo.timeProfiles)
                {
                    actuatorFile.TimeProfiles.Add(new ActuatorTimeProfile
                    {
                        Index = jsonTimeProfile.index,
                        Version = jsonTimeProfile.version.ConvertToEnum<SystemVersion>(),
                        TimeWindows = FromJsonTimeWindows(jsonTimeProfile.timeWindows)
                    });
                }
            }

            // These null checks are required: FromJsonDateTimeRanges has none of its own and would
            // throw on a null list.
            if (timeInfo.holidays != null)
            {
                actuatorFile.Holidays = FromJsonDateTimeRanges(timeInfo.holidays);
            }

            if (timeInfo.publicHolidaysA != null)
            {
                actuatorFile.SpecialDays1 = FromJsonDateTimeRanges(timeInfo.publicHolidaysA);
            }

            if (timeInfo.publicHolidaysB != null)
            {
                actuatorFile.SpecialDays2 = FromJsonDateTimeRanges(timeInfo.publicHolidaysB);
            }

            // The TimePro object is rebuilt as a whole: Activation goes back through
            // ConvertToNullableEnum to pair with the ?.ToString() in ToJsonTimeInfo, and the other
            // enums go through ConvertToEnum.
            var jsonTimePro = timeInfo.timePro;
            if (jsonTimePro != null)
            {
                actuatorFile.TimePro = new ActuatorTimePro
                {
                    Function = jsonTimePro.function.ConvertToEnum<TimeProFunction>(),
                    Activation = jsonTimePro.activation.ConvertToNullableEnum<TimeProActivation>(),
                    DeactivationTime = jsonTimePro.deactivationTime,
                    OfficeSettings = jsonTimePro.officeSettings.ConvertToEnum<TimeProOfficeSettings>(),
                    TimeWindowsVersion = jsonTimePro.timeWindowsVersion.ConvertToEnum<SystemVersion>(),
                    TimeWindows = FromJsonTimeWindows(jsonTimePro.timeWindows)
                };
            }

            // Both rules and both fixed timestamps are read back whatever the daylight saving type
            // says; a missing rule gives null through FromJsonDaylightSavingTimeRule.
            var jsonTimeZone = timeInfo.timeZone;
            if (jsonTimeZone != null)
            {
                actuatorFile.TimeZone = new ActuatorTimeZone
                {
                    DaylightSavingTimeType = jsonTimeZone.daylightSavingTimeType.ConvertToEnum<DaylightSavingTime>(),
                    TimeZoneId = jsonTimeZone.timeZoneId,
                    UtcOffset = jsonTimeZone.utcOffset,
                    StartDaylightSavingTimeRule = FromJsonDaylightSavingTimeRule(jsonTimeZone.startDaylightSavingTimeRule),
                    EndDaylightSavingTimeRule = FromJsonDaylightSavingTimeRule(jsonTimeZone.endDaylightSavingTimeRule),
                    StartDaylightTimeFixed = (TimeStamp?)jsonTimeZone.startDaylightTimeFixed,
                    EndDaylightTimeFixed = (TimeStamp?)jsonTimeZone.endDaylightTimeFixed
                };
            }

            return true;
        }

        /// <summary>
        /// Returns null for a null list, so ToJsonTimeInfo leaves timeProfiles unset; otherwise it
        /// makes one entry per profile, in order, with the version written by enum name.
        /// </summary>
        private static List<JsonTimeProfile> ToJsonTimeProfiles(List<ActuatorTimeProfile> timeProfiles)
        {
            if (timeProfiles == null)
            {
                return null;
            }

            var jsonTimeProfiles = new List<JsonTimeProfile>();
            foreach (var timeProfile in timeProfiles)
            {
                jsonTimeProfiles.Add(new JsonTimeProfile
                {
                    index = timeProfile.Index,
                    version = timeProfile.Version.ToString(),
                    timeWindows = ToJsonTimeWindows(timeProfile.TimeWindows)
                });
            }

            return jsonTimeProfiles;
        }

        /// <summary>
        /// Shared by the time profiles and TimePro. The StartTime and EndTime of StartEndTime are
        /// written as text through ConvertToString, Weekdays and DayTypes by enum name, and
        /// IsPinRequired as it is.
        /// </summary>
        private static List<JsonTimeWindow> ToJsonTimeWindows(List<ActuatorTimeWindow> timeWindows)
        {
            if (timeWindows == null)
            {
                return null;
            }

            var jsonTimeWindows = new List<JsonTimeWindow>();
            foreach (var timeWindow in timeWindows)
            {
                jsonTimeWindows.Add(new JsonTimeWindow
                {
                    index = timeWindow.Index,
                    startTime = timeWindow.StartEndTime.StartTime.ConvertToString(),
                    endTime = timeWindow.StartEndTime.EndTime.ConvertToString(),
                    weekdays = timeWindow.Weekdays.ToString(),
                    dayTypes = timeWindow.DayTypes.ToString(),
                    isPinRequired = timeWindow.IsPinRequired
                });
            }

            return jsonTimeWindows;
        }

        /// <summary>
        /// Reverses ToJsonTimeWindows: both time strings go through ConvertToTime and are joined
        /// into a new TimeRange with the start first, so swapping the two JSON members would swap
        /// start and end.
        /// </summary>
        private static List<ActuatorTimeWindow> FromJsonTimeWindows(List<JsonTimeWindow> jsonTimeWindows)
        {
            if (jsonTimeWindows == null)
            {
                return null;
            }

            var timeWindows = new List<ActuatorTimeWindow>();
            foreach (var jsonTimeWindow in jsonTimeWindows)
            {
                timeWindows.Add(new ActuatorTimeWindow
                {
                    Index = jsonTimeWindow.index,
                    StartEndTime = new TimeRange(jsonTimeWindow.startTime.ConvertToTime(), jsonTimeWindow.endTime.ConvertToTime()),
                    Weekdays = jsonTimeWindow.weekdays.ConvertToEnum<DaysOfWeek>(),
                    DayTypes = jsonTimeWindow.dayTypes.ConvertToEnum<DayType>(),
                    IsPinRequired = jsonTimeWindow.isPinRequired
                });
            }

            return timeWindows;
        }

        /// <summary>
        /// Each range becomes a start and end pair through plain casts from TimeStamp to DateTime;
        /// the range order of the list is kept.
        /// </summary>
        private static List<JsonDateTimeRange> ToJsonDateTimeRanges(List<TimeStampRange> ranges)
        {
            if (ranges == null)
            {
                return null;
            }

            var jsonRanges = new List<JsonDateTimeRange>();
            foreach (var range in ranges)
            {
                jsonRanges.Add(new JsonDateTimeRange
                {
                    start = (DateTime)range.StartTimeStamp,
                    end = (DateTime)range.EndTimeStamp
                });
            }

            return jsonRanges;
        }

        /// <summary>
        /// Has no null check: the caller must pass a non-null list, as FromJsonTimeInfo does by
        /// testing each list first. An empty list gives an empty list, and each pair goes into
        /// TimeStampRange with the start first.
        /// </summary>
        private static List<TimeStampRange> FromJsonDateTimeRanges(List<JsonDateTimeRange> jsonRanges)
        {
            var ranges = new List<TimeStampRange>();
            foreach (var jsonRange in jsonRanges)
            {
                ranges.Add(new TimeStampRange(jsonRange.start, jsonRange.end));
            }

            return ranges;
        }

        /// <summary>
        /// Copies month, week and hour and writes DayOfWeek by its System.DayOfWeek name. As on
        /// DaylightSavingTimeRule, week 5 stands for the last such day of the month.
        /// </summary>
        private static JsonDaylightSavingTimeRule ToJsonDaylightSavingTimeRule(DaylightSavingTimeRule rule)
        {
            if (rule == null)
            {
                return null;
            }

            return new JsonDaylightSavingTimeRule
            {
                month = rule.Month,
                week = rule.Week,
                hour = rule.Hour,
                dayOfWeek = rule.DayOfWeek.ToString()
            };
        }

        /// <summary>
        /// Month, week and hour are narrowed to byte, so only values from 0 to 255 come back as
        /// written, and the ranges of the rule itself are not checked here. Example: month 3, week
        /// 5, hour 2, dayOfWeek "Sunday" gives a rule for the last Sunday of March at hour 2.
        /// </summary>
        private static DaylightSavingTimeRule FromJsonDaylightSavingTimeRule(JsonDaylightSavingTimeRule jsonRule)
        {
            if (jsonRule == null)
            {
                return null;
            }

            return new DaylightSavingTimeRule
            {
                Month = (byte)jsonRule.month,
                Week = (byte)jsonRule.week,
                Hour = (byte)jsonRule.hour,
                DayOfWeek = jsonRule.dayOfWeek.ConvertToEnum<DayOfWeek>()
            };
        }

        /// <summary>
        /// Mode is written by name and Action with ?.ToString(), so a missing action stays null;
        /// Delay and ActivationDelay are copied as they are.
        /// </summary>
        private static bool ToJsonSModule(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            if (actuatorFile.SModule == null)
            {
                return true; // nothing to do
            }

            jsonActuator.sModule = new JsonSModule
            {
                mode = actuatorFile.SModule.Mode.ToString(),
                action = actuatorFile.SModule.Action?.ToString(),
                delay = actuatorFile.SModule.Delay,
                activationDelay = actuatorFile.SModule.ActivationDelay
            };

            return true;
        }

        /// <summary>
        /// Rebuilds the S-module as a whole: Mode goes through ConvertToEnum&lt;SmoduleMode&gt;,
        /// and the nullable Action goes through ConvertToNullableEnum&lt;SmoduleAction&gt;, to pair
        /// with the ?.ToString() in ToJsonSModule.
        /// </summary>
        private static bool FromJsonSModule(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.sModule == null)
            {
                return true; // nothing to do
            }

            actuatorFile.SModule = new ActuatorSModule
            {
                Mode = jsonActuator.sModule.mode.ConvertToEnum<SmoduleMode>(),
                Action = jsonActuator.sModule.action.ConvertToNullableEnum<SmoduleAction>(),
                Delay = jsonActuator.sModule.delay,
                ActivationDelay = jsonActuator.sModule.activationDelay
            };

            return true;
        }

        /// <summary>
        /// Only bolt open duration is guarded by HasValue. The three enabled states are always
        /// parsed through ConvertToEnum&lt;EnabledState&gt; and written over the actuator's values,
        /// and mutationSignalisationEnabled is always copied, whatever those JSON members hold.
        /// </summary>
        private static bool FromJsonMiscSettings(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            if (jsonActuator.miscSettings == null)
            {
                return true; // nothing to do
            }

            // The bolt open duration is also read from generalSettings; both hold the same value.
            if (jsonActuator.miscSettings.boltOpenDuration.HasValue)
            {
                // A missing value keeps whatever BoltOpenDuration already holds, so which of the
                // two readers wins depends on the order they run in and on which of them has a
                // value.
                actuatorFile.BoltOpenDuration = jsonActuator.miscSettings.boltOpenDuration;
            }

            actuatorFile.LedEnabled = jsonActuator.miscSettings.ledEnabled.ConvertToEnum<EnabledState>();
            actuatorFile.BuzzerEnabled = jsonActuator.miscSettings.buzzerEnabled.ConvertToEnum<EnabledState>();
            actuatorFile.HackModeEnabled = jsonActuator.miscSettings.hackModeEnabled.ConvertToEnum<EnabledState>();
            actuatorFile.MutationSignalisationEnabled = jsonActuator.miscSettings.mutationSignalisationEnabled;

            return true;
        }

        #endregion

        #region Card link

        /// <summary>
        /// Writes the scalar fields first and then the two lists, each only when it is not null.
        /// Two JSON names differ from the property names: traceBackFullThresholdPercent goes with
        /// TracebackFullThresholdPercent, and isValidationTerminalEnabled with
        /// ValidationTerminalEnabled, so keep these pairs when renaming either side.
        /// </summary>
        private static bool ToJsonCardLink(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            var cardLink = actuatorFile.CardLink;
            if (cardLink == null)
            {
                return true; // nothing to do
            }

            jsonActuator.cardLink = new JsonCardLink
            {
                administrationAreaIndex = cardLink.AdministrationAreaIndex,
                actuatorIndex = cardLink.ActuatorIndex,
                validationMode = cardLink.ValidationMode.ToString(),
                validationEndHour = cardLink.ValidationEndHour,
                actuatorValidationDurationIndex = cardLink.ActuatorValidationDurationIndex,
                traceBackFullThresholdPercent = cardLink.TracebackFullThresholdPercent,
                isValidationTerminalEnabled = cardLink.ValidationTerminalEnabled,
                validationTerminalLag = cardLink.ValidationTerminalLag
            };

            // A null ValidationDurations list leaves validationDurations unset, while an empty one
            // gives an empty JSON list; FromJsonCardLink keeps the same distinction on the way
            // back.
            if (cardLink.ValidationDurations != null)
            {
                jsonActuator.cardLink.validationDurations = new List<JsonCardLinkValidationDurationEntry>();
                foreach (var validationDuration in cardLink.ValidationDurations)
                {
                    jsonActuator.cardLink.validationDurations.Add(new JsonCardLinkValidationDurationEntry
                    {
                        index = validationDuration.Index,
                        duration = validationDuration.Duration
                    });
                }
            }

            if (cardLink.DoorGroups != null)
            {
                jsonActuator.cardLink.doorGroups = new List<JsonCardLinkDoorGroupEntry>();
                foreach (var doorGroup in cardLink.DoorGroups)
                {
                    jsonActuator.cardLink.doorGroups.Add(new JsonCardLinkDoorGroupEntry
                    {
                        index = doorGroup.Index,
                        timeProfileIndex = doorGroup.TimeProfileIndex
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// Any previous CardLink is replaced by a new object, so lists that the JSON lacks are not
        /// carried over from it. ValidationMode goes back through
        /// ConvertToEnum&lt;CardLinkValidationMode&gt;.
        /// </summary>
        private static bool FromJsonCardLink(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            var jsonCardLink = jsonActuator.cardLink;
            if (jsonCardLink == null)
            {
                return true; // nothing to do
            }

            actuatorFile.CardLink = new ActuatorCardLink
            {
                AdministrationAreaIndex = jsonCardLink.administrationAreaIndex,
                ActuatorIndex = jsonCardLink.actuatorIndex,
                ValidationMode = jsonCardLink.validationMode.ConvertToEnum<CardLinkValidationMode>(),
                ValidationEndHour = jsonCardLink.validationEndHour,
                ActuatorValidationDurationIndex = jsonCardLink.actuatorValidationDurationIndex,
                TracebackFullThresholdPercent = jsonCardLink.traceBackFullThresholdPercent,
                ValidationTerminalEnabled = jsonCardLink.isValidationTerminalEnabled,
                ValidationTerminalLag = jsonCardLink.validationTerminalLag
            };

            if (jsonCardLink.validationDurations != null)
            {
                actuatorFile.CardLink.ValidationDurations = new List<ActuatorValidationDuration>();
                foreach (var jsonEntry in jsonCardLink.validationDurations)
                {
                    actuatorFile.CardLink.ValidationDurations.Add(new ActuatorValidationDuration
                    {
                        Index = jsonEntry.index,
                        Duration = jsonEntry.duration
                    });
                }
            }

            if (jsonCardLink.doorGroups != null)
            {
                actuatorFile.CardLink.DoorGroups = new List<ActuatorDoorGroup>();
                foreach (var jsonEntry in jsonCardLink.doorGroups)
                {
                    actuatorFile.CardLink.DoorGroups.Add(new ActuatorDoorGroup
                    {
                        Index = jsonEntry.index,
                        TimeProfileIndex = jsonEntry.timeProfileIndex
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// Writes NumberOfPages and, when present, one entry per update entry, in order: the uid as
        /// text, the UID type by name, and the data array and hash assigned as they are.
        /// </summary>
        private static bool ToJsonCardLinkUpdate(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            var cardLinkUpdate = actuatorFile.CardLinkUpdate;
            if (cardLinkUpdate == null)
            {
                return true; // nothing to do
            }

            jsonActuator.cardLinkUpdate = new JsonCardLinkUpdate
            {
                numberOfPages = cardLinkUpdate.NumberOfPages
            };

            if (cardLinkUpdate.Entries != null)
            {
                jsonActuator.cardLinkUpdate.cardLinkUpdateEntries = new List<JsonCardLinkUpdateEntry>();
                foreach (var entry in cardLinkUpdate.Entries)
                {
                    jsonActuator.cardLinkUpdate.cardLinkUpdateEntries.Add(new JsonCardLinkUpdateEntry
                    {
                        uid = entry.Uid.ConvertToString(),
                        uidType = entry.UidType.ToString(),
                        cardLinkUpdateDataArray = entry.CardLinkUpdateDataArray,
                        hash = entry.Hash
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the card link update from NumberOfPages and then its entries, each uid through
        /// ConvertToUid and each type through ConvertToEnum&lt;UidType&gt;; a missing entry list
        /// leaves Entries unset.
        /// </summary>
        private static bool FromJsonCardLinkUpdate(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            var jsonCardLinkUpdate = jsonActuator.cardLinkUpdate;
            if (jsonCardLinkUpdate == null)
            {
                return true; // nothing to do
            }

            actuatorFile.CardLinkUpdate = new ActuatorCardLinkUpdate
            {
                NumberOfPages = jsonCardLinkUpdate.numberOfPages
            };

            if (jsonCardLinkUpdate.cardLinkUpdateEntries != null)
            {
                actuatorFile.CardLinkUpdate.Entries = new List<ActuatorCardLinkUpdateEntry>();
                foreach (var jsonEntry in jsonCardLinkUpdate.cardLinkUpdateEntries)
                {
                    actuatorFile.CardLinkUpdate.Entries.Add(new ActuatorCardLinkUpdateEntry
                    {
                        Uid = jsonEntry.uid.ConvertToUid(),
                        UidType = jsonEntry.uidType.ConvertToEnum<UidType>(),
                        CardLinkUpdateDataArray = jsonEntry.cardLinkUpdateDataArray,
                        Hash = jsonEntry.hash
                    });
                }
            }

            return true;
        }

        #endregion

        #region LEGIC advant, cabinet lock, mobile access, Bluetooth, battery

        /// <summary>
        /// Two actuator objects, LegicAdvantConfiguration and LegicAdvantSettings, share this one
        /// JSON section, which is made when either of them exists; each fills only its own members.
        /// With settings only, for example, stampPriority and stampConfigurations stay unset.
        /// </summary>
        private static bool ToJsonLegicAdvantConfiguration(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            var configuration = actuatorFile.LegicAdvantConfiguration;
            var settings = actuatorFile.LegicAdvantSettings;
            if (configuration == null && settings == null)
            {
                return true; // nothing to do
            }

            jsonActuator.legicAdvantConfiguration = new JsonLegicAdvantConfiguration();

            if (configuration != null)
            {
                jsonActuator.legicAdvantConfiguration.stampPriority = configuration.StampPriority.ConvertToString();
                if (configuration.StampConfigurations != null)
                {
                    // Null slots stay null, so each stamp keeps its index.
                    jsonActuator.legicAdvantConfiguration.stampConfigurations = new JsonLegicAdvantStampConfiguration[configuration.StampConfigurations.Length];
                    for (var index = 0; index < configuration.StampConfigurations.Length; index++)
                    {
                        var stamp = configuration.StampConfigurations[index];
                        if (stamp == null) continue;
                        jsonActuator.legicAdvantConfiguration.stampConfigurations[index] = new JsonLegicAdvantStampConfiguration
                        {
                            cardLinkFileId = stamp.CardLinkFileId,
                            actuatorStatusFileId = stamp.ActuatorStatusFileId,
                            identificationFileId = stamp.IdentificationFileId,
                            traceBackFileId = stamp.TraceBackFileId,
                            segmentNumber = stamp.SegmentNumber,
                            cardLinkFileOffset = stamp.CardLinkFileOffset,
                            stamp = stamp.Stamp,
                            supportedFileTypes = stamp.SupportedFileTypes.ToString(),
                            identificationFileKind = stamp.IdentificationFileKind.ToString(),
                            useStampAsSearchString = stamp.UseStampAsSearchString,
                            cidIndexes = stamp.CidIndexes.ConvertToString()
                        };
                    }
                }
            }

            // The settings add three numeric members as they are, activatedTechnologies by enum
            // name, and technologyPriority as a string array through ConvertToStringArray.
            if (settings != null)
            {
                jsonActuator.legicAdvantConfiguration.objectInFieldSensitivity = settings.ObjectInFieldSensitivity;
                jsonActuator.legicAdvantConfiguration.objectInFieldPulseInterval = settings.ObjectInFieldPulseInterval;
                jsonActuator.legicAdvantConfiguration.dynamicObjectInFieldWaitingPeriod = settings.DynamicObjectInFieldWaitingPeriod;
                jsonActuator.legicAdvantConfiguration.activatedTechnologies = settings.ActivatedTechnologies.ToString();
                jsonActuator.legicAdvantConfiguration.technologyPriority = settings.TechnologyPriority.ConvertToStringArray();
            }

            return true;
        }

        /// <summary>
        /// Splits the shared section back into its two objects: the configuration is made only when
        /// stampConfigurations or stampPriority is present, and the settings only when at least one
        /// of their five members is present.
        /// </summary>
        private static bool FromJsonLegicAdvantConfiguration(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            var jsonConfiguration = jsonActuator.legicAdvantConfiguration;
            if (jsonConfiguration == null)
            {
                return true; // nothing to do
            }

            // If ToJson wrote neither member, no configuration comes back, so an empty
            // configuration does not survive the round trip.
            if (jsonConfiguration.stampConfigurations != null || jsonConfiguration.stampPriority != null)
            {
                actuatorFile.LegicAdvantConfiguration = new ActuatorLegicAdvantConfiguration
                {
                    StampPriority = jsonConfiguration.stampPriority.ConvertToByteArray()
                };

                if (jsonConfiguration.stampConfigurations != null)
                {
                    // The array gets the same length as the JSON array, and null slots are
                    // skipped, so a stamp at index 2 in JSON stays at index 2 with the slots
                    // before it null.
                    actuatorFile.LegicAdvantConfiguration.StampConfigurations = new ActuatorStampConfiguration[jsonConfiguration.stampConfigurations.Length];
                    for (var index = 0; index < jsonConfiguration.stampConfigurations.Length; index++)
                    {
                        var jsonStamp = jsonConfiguration.stampConfigurations[index];
                        if (jsonStamp == null) continue;
                        actuatorFile.LegicAdvantConfiguration.StampConfigurations[index] = new ActuatorStampConfiguration
                        {
                            CardLinkFileId = jsonStamp.cardLinkFileId,
                            ActuatorStatusFileId = jsonStamp.actuatorStatusFileId,
                            IdentificationFileId = jsonStamp.identificationFileId,
                            TraceBackFileId = jsonStamp.traceBackFileId,
                            SegmentNumber = jsonStamp.segmentNumber,
                            CardLinkFileOffset = jsonStamp.cardLinkFileOffset,
                            Stamp = jsonStamp.stamp,
                            SupportedFileTypes = jsonStamp.supportedFileTypes.ConvertToEnum<LegicAdvantFileType>(),
                            IdentificationFileKind = jsonStamp.identificationFileKind.ConvertToEnum<IdentificationFileKind>(),
                            UseStampAsSearchString = jsonStamp.useStampAsSearchString,
                            CidIndexes = jsonStamp.cidIndexes.ConvertToByteArray()
                        };
                    }
                }
            }

            // The three numeric members are tested with HasValue and the two text members against
            // null, so any single member with data is enough to create the settings; the others
            // then stay null or are parsed from null text.
            if (jsonConfiguration.activatedTechnologies != null || jsonConfiguration.technologyPriority != null ||
                jsonConfiguration.objectInFieldSensitivity.HasValue || jsonConfiguration.objectInFieldPulseInterval.HasValue ||
                jsonConfiguration.dynamicObjectInFieldWaitingPeriod.HasValue)
            {
                actuatorFile.LegicAdvantSettings = new ActuatorLegicAdvantSettings
                {
                    ObjectInFieldSensitivity = jsonConfiguration.objectInFieldSensitivity,
                    ObjectInFieldPulseInterval = jsonConfiguration.objectInFieldPulseInterval,
                    DynamicObjectInFieldWaitingPeriod = jsonConfiguration.dynamicObjectInFieldWaitingPeriod,
                    ActivatedTechnologies = jsonConfiguration.activatedTechnologies.ConvertToEnum<WirelessTechnology>(),
                    TechnologyPriority = jsonConfiguration.technologyPriority.ConvertToEnumArray<WirelessTechnologyPriority>()
                };
            }

            return true;
        }

        /// <summary>
        /// Writes the locker number, the two modes by name and the nullable Settings with
        /// ?.ToString(), then the maintenance medias, each as uid text and UID type name, only when
        /// that list exists.
        /// </summary>
        private static bool ToJsonCabinetLock(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            var cabinetLock = actuatorFile.CabinetLock;
            if (cabinetLock == null)
            {
                return true; // nothing to do
            }

            jsonActuator.cabinetLock = new JsonCabinetLock
            {
                lockerNumber = cabinetLock.LockerNumber,
                operationMode = cabinetLock.OperationMode.ToString(),
                lockBehaviour = cabinetLock.LockBehaviour.ToString(),
                settings = cabinetLock.Settings?.ToString()
            };

            if (cabinetLock.MaintenanceMedias != null)
            {
                jsonActuator.cabinetLock.maintenanceMedias = new List<JsonMaintenanceMedia>();
                foreach (var maintenanceMedia in cabinetLock.MaintenanceMedias)
                {
                    jsonActuator.cabinetLock.maintenanceMedias.Add(new JsonMaintenanceMedia
                    {
                        uid = maintenanceMedia.Uid.ConvertToString(),
                        uidType = maintenanceMedia.UidType.ToString()
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the cabinet lock as a whole; Settings goes back through ConvertToNullableEnum,
        /// to pair with the ?.ToString() in ToJsonCabinetLock, and maintenance medias stay unset
        /// when the JSON list is missing.
        /// </summary>
        private static bool FromJsonCabinetLock(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            var jsonCabinetLock = jsonActuator.cabinetLock;
            if (jsonCabinetLock == null)
            {
                return true; // nothing to do
            }

            actuatorFile.CabinetLock = new ActuatorCabinetLock
            {
                LockerNumber = jsonCabinetLock.lockerNumber,
                OperationMode = jsonCabinetLock.operationMode.ConvertToEnum<CabinetLockOperationMode>(),
                LockBehaviour = jsonCabinetLock.lockBehaviour.ConvertToEnum<CabinetLockLockBehaviour>(),
                Settings = jsonCabinetLock.settings.ConvertToNullableEnum<CabinetlockSettings>()
            };

            if (jsonCabinetLock.maintenanceMedias != null)
            {
                actuatorFile.CabinetLock.MaintenanceMedias = new List<ActuatorMaintenanceMedia>();
                foreach (var jsonEntry in jsonCabinetLock.maintenanceMedias)
                {
                    actuatorFile.CabinetLock.MaintenanceMedias.Add(new ActuatorMaintenanceMedia
                    {
                        Uid = jsonEntry.uid.ConvertToUid(),
                        UidType = jsonEntry.uidType.ConvertToEnum<UidType>()
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// PeripheralId is a byte value written as text through ConvertToString;
        /// FromJsonMobileAccess reads it back with ConvertToByteArray. The two technology settings
        /// are written by enum name.
        /// </summary>
        private static bool ToJsonMobileAccess(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            var mobileAccess = actuatorFile.MobileAccess;
            if (mobileAccess == null)
            {
                return true; // nothing to do
            }

            jsonActuator.mobileAccess = new JsonMobileAccess
            {
                peripheralId = mobileAccess.PeripheralId.ConvertToString(),
                projectIdIndex = mobileAccess.ProjectIdIndex,
                activatedCommunicationTechnology = mobileAccess.ActivatedCommunicationTechnology.ToString(),
                accessAuthentication = mobileAccess.AccessAuthentication.ToString()
            };

            return true;
        }

        /// <summary>
        /// Rebuilds mobile access as a whole; the two enum members must carry names of
        /// MobileAccessActivationTechnology and MobileAccessAccessAuthentication to come back as
        /// written.
        /// </summary>
        private static bool FromJsonMobileAccess(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            var jsonMobileAccess = jsonActuator.mobileAccess;
            if (jsonMobileAccess == null)
            {
                return true; // nothing to do
            }

            actuatorFile.MobileAccess = new ActuatorMobileAccess
            {
                PeripheralId = jsonMobileAccess.peripheralId.ConvertToByteArray(),
                ProjectIdIndex = jsonMobileAccess.projectIdIndex,
                ActivatedCommunicationTechnology = jsonMobileAccess.activatedCommunicationTechnology.ConvertToEnum<MobileAccessActivationTechnology>(),
                AccessAuthentication = jsonMobileAccess.accessAuthentication.ConvertToEnum<MobileAccessAccessAuthentication>()
            };

            return true;
        }

        /// <summary>
        /// Three enum members are nullable and are written with ?.ToString(), so a missing one
        /// stays null; RssiSelection is not nullable and is always written by name, and the numeric
        /// members are copied as they are.
        /// </summary>
        private static bool ToJsonBluetoothConfiguration(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            var bluetooth = actuatorFile.BluetoothConfiguration;
            if (bluetooth == null)
            {
                return true; // nothing to do
            }

            jsonActuator.bluetoothConfiguration = new JsonBluetoothConfiguration
            {
                bluetoothScanDuration = bluetooth.BluetoothScanDuration,
                bluetoothMinimumScanDuration = bluetooth.BluetoothMinimumScanDuration,
                minimumRssiForFiltering = bluetooth.MinimumRssiForFiltering,
                optionalFilteringFlags = bluetooth.OptionalFilteringFlags?.ToString(),
                txPowerLevel = bluetooth.TxPowerLevel,
                communicationTechnologyPriority = bluetooth.CommunicationTechnologyPriority?.ToString(),
                bluetoothRoleBitmap = bluetooth.BluetoothRoleBitmap?.ToString(),
                rssiSelection = bluetooth.RssiSelection.ToString()
            };

            return true;
        }

        /// <summary>
        /// Each nullable enum goes back through ConvertToNullableEnum and RssiSelection through
        /// ConvertToEnum, matching how ToJsonBluetoothConfiguration wrote each one.
        /// </summary>
        private static bool FromJsonBluetoothConfiguration(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            var jsonBluetooth = jsonActuator.bluetoothConfiguration;
            if (jsonBluetooth == null)
            {
                return true; // nothing to do
            }

            actuatorFile.BluetoothConfiguration = new ActuatorBluetoothConfiguration
            {
                BluetoothScanDuration = jsonBluetooth.bluetoothScanDuration,
                BluetoothMinimumScanDuration = jsonBluetooth.bluetoothMinimumScanDuration,
                MinimumRssiForFiltering = jsonBluetooth.minimumRssiForFiltering,
                OptionalFilteringFlags = jsonBluetooth.optionalFilteringFlags.ConvertToNullableEnum<BluetoothFilteringFlags>(),
                TxPowerLevel = jsonBluetooth.txPowerLevel,
                CommunicationTechnologyPriority = jsonBluetooth.communicationTechnologyPriority.ConvertToNullableEnum<BluetoothCommunicationTechnologyPriority>(),
                BluetoothRoleBitmap = jsonBluetooth.bluetoothRoleBitmap.ConvertToNullableEnum<BluetoothRoleBitmap>(),
                RssiSelection = jsonBluetooth.rssiSelection.ConvertToEnum<BluetoothRssiSelection>()
            };

            return true;
        }

        /// <summary>
        /// LastBatteryTriggerTime is nullable and is cast to DateTime?, so a missing trigger time
        /// stays null; the other members are written by enum name or copied as they are.
        /// </summary>
        private static bool ToJsonBatteryConfiguration(ActuatorFile actuatorFile, JsonActuator jsonActuator)
        {
            var battery = actuatorFile.BatteryConfiguration;
            if (battery == null)
            {
                return true; // nothing to do
            }

            jsonActuator.batteryConfiguration = new JsonBatteryConfiguration
            {
                lastBatteryTriggerType = battery.LastBatteryTriggerType.ToString(),
                lastBatteryTriggerTime = (DateTime?)battery.LastBatteryTriggerTime,
                batteryConfigurationFlags = battery.BatteryConfigurationFlags.ToString(),
                timeCompensationDuration = battery.TimeCompensationDuration,
                timeCompensationFactor = battery.TimeCompensationFactor,
                temperatureCompensationLimit = battery.TemperatureCompensationLimit,
                numberOfSamples = battery.NumberOfSamples,
                samplingInterval = battery.SamplingInterval
            };

            return true;
        }

        /// <summary>
        /// Uses the eight-argument constructor instead of an initializer, so the arguments must
        /// follow the order of the constructor's parameters; they are given in the same order as
        /// the members that ToJsonBatteryConfiguration writes.
        /// </summary>
        private static bool FromJsonBatteryConfiguration(JsonActuator jsonActuator, ActuatorFile actuatorFile)
        {
            var jsonBattery = jsonActuator.batteryConfiguration;
            if (jsonBattery == null)
            {
                return true; // nothing to do
            }

            actuatorFile.BatteryConfiguration = new ActuatorBatteryConfiguration(
                jsonBattery.lastBatteryTriggerType.ConvertToEnum<BatteryChangeTrigger>(),
                (TimeStamp?)jsonBattery.lastBatteryTriggerTime,
                jsonBattery.batteryConfigurationFlags.ConvertToEnum<BatteryConfigurationFlags>(),
                jsonBattery.timeCompensationDuration,
                jsonBattery.timeCompensationFactor,
                jsonBattery.temperatureCompensationLimit,
                jsonBattery.numberOfSamples,
                jsonBattery.samplingInterval);

            return true;
        }

        #endregion
    }
}

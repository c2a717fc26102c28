/*
 * Gives ushort identifiers for parameters, and the second half supplies extra names for ids
 * already listed. Ids run 0 to 8, 10 to 26, 31 and 32, so no member carries 9 or 27 to 30. Because
 * aliases share values, a switch can't hold case labels for two names of the same id, and such a
 * value compares equal under every one of its names.
 */
namespace Symelor.Garlenor.PumoriController.Services.Parameter
{
    internal enum ParameterId : ushort
    {
        DisplayContrast = 0,
        KeyClick = 1,
        ProgrammerName = 2,
        PowerOffTimeout = 3,
        DisplayBacklight = 4,
        CurrentLanguage = 5,
        ResearchAndDevelopmentMode = 6,
        NumberOfLanguages = 7,
        Pin = 8,
        Volume = 32, // Moved down since page changed of id 9, now list entry 0x01 is: GPRS access point name
        TimeZoneOffset = 10,
        DaylightSavingTimeMode = 11,
        DaylightSavingTimeOffset = 12,
        DaylightSavingTimeRuleStartMonth = 13,
        /// <summary>
        /// Week is declared before Day but numbered after it (15 against 14), and the end rule does
        /// the same (22 against 21). Declaration order therefore says nothing about the numbers.
        /// </summary>
        DaylightSavingTimeRuleStartWeek = 15,
        DaylightSavingTimeRuleStartDay = 14,
        DaylightSavingTimeRuleStartHour = 16,
        DaylightSavingTimeRuleStartMinute = 17,
        DaylightSavingTimeRuleStartSecond = 18,
        DaylightSavingTimeFixStart = 19,
        DaylightSavingTimeRuleEndMonth = 20,
        DaylightSavingTimeRuleEndWeek = 22,
        DaylightSavingTimeRuleEndDay = 21,
        DaylightSavingTimeRuleEndHour = 23,
        DaylightSavingTimeRuleEndMinute = 24,
        DaylightSavingTimeRuleEndSecond = 25,
        DaylightSavingTimeFixEnd = 26,

        TimeZoneId = 31, // Page 31 on programming adapter. 

        // Names the tasks use for the same parameters.
        ActiveTimeZone = TimeZoneId,
        /// <summary>
        /// Every name from here on reuses an earlier id, so BaseUtcOffset, ActiveTimeZoneBaseOffset
        /// and TimeZoneOffset are all 10. ToString on such a value can return any of its names,
        /// while parsing accepts each of them.
        /// </summary>
        ActiveTimeZoneBaseOffset = TimeZoneOffset,
        BaseUtcOffset = TimeZoneOffset,
        ActiveTimeZoneDaylightSavingTimeSupport = DaylightSavingTimeMode,
        DaylightSavingTimeType = DaylightSavingTimeMode,
        ActiveTimeZoneDaylightSavingTimeOffset = DaylightSavingTimeOffset,
        /// <summary>
        /// The rule-start name without a suffix points at the month id 13, not at the fixed start
        /// 19.
        /// </summary>
        ActiveTimeZoneDaylightSavingTimeRuleStart = DaylightSavingTimeRuleStartMonth,
        DaylightSavingTimeStartMonth = DaylightSavingTimeRuleStartMonth,
        ActiveTimeZoneDaylightSavingTimeRuleStartOccurrence = DaylightSavingTimeRuleStartWeek,
        DaylightSavingTimeStartWeek = DaylightSavingTimeRuleStartWeek,
        ActiveTimeZoneDaylightSavingTimeRuleStartDayOfWeek = DaylightSavingTimeRuleStartDay,
        DaylightSavingTimeStartDayOfWeek = DaylightSavingTimeRuleStartDay,
        ActiveTimeZoneDaylightSavingTimeRuleStartHour = DaylightSavingTimeRuleStartHour,
        DaylightSavingTimeStartHour = DaylightSavingTimeRuleStartHour,
        ActiveTimeZoneDaylightSavingTimeRuleEnd = DaylightSavingTimeRuleEndMonth,
        DaylightSavingTimeEndMonth = DaylightSavingTimeRuleEndMonth,
        ActiveTimeZoneDaylightSavingTimeRuleEndOccurrence = DaylightSavingTimeRuleEndWeek,
        DaylightSavingTimeEndWeek = DaylightSavingTimeRuleEndWeek,
        ActiveTimeZoneDaylightSavingTimeRuleEndDayOfWeek = DaylightSavingTimeRuleEndDay,
        DaylightSavingTimeEndDayOfWeek = DaylightSavingTimeRuleEndDay,
        ActiveTimeZoneDaylightSavingTimeRuleEndHour = DaylightSavingTimeRuleEndHour,
        DaylightSavingTimeEndHour = DaylightSavingTimeRuleEndHour,
        /// <summary>
        /// DaylightSavingTimeStart means the fixed start 19, which is not
        /// DaylightSavingTimeStartMonth at 13; the end names split the same way at 26 and 20.
        /// </summary>
        ActiveTimeZoneDaylightSavingTimeStart = DaylightSavingTimeFixStart,
        DaylightSavingTimeStart = DaylightSavingTimeFixStart,
        ActiveTimeZoneDaylightSavingTimeEnd = DaylightSavingTimeFixEnd,
        DaylightSavingTimeEnd = DaylightSavingTimeFixEnd,
        SpeakerVolume = Volume,
        ActiveLanguage = CurrentLanguage,
        AmountOfActiveLanguages = NumberOfLanguages,
        PinEntryMode = Pin,
    }
}

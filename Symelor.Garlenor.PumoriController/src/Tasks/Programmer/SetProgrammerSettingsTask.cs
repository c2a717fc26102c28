/*
 * Turns a ProgrammerSettings object into one SetParameterCommand per provided value and skips
 * every null setting, so only the supplied parameters are written to the programmer. A time zone
 * expands into several parameters, and which ones depend on its daylight-saving type. The
 * constructor only queues commands and throws if none were queued.
 */
using System;
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Tasks.Programmer
{
    public class SetProgrammerSettingsTask : Task
    {
        public SetProgrammerSettingsTask(ProgrammerSettings programmerSettings)
        {
            // Commands are queued in the order the settings are checked, with the display
            // parameters first and the time zone last.
            if (programmerSettings.DisplayContrast != null)
                AddCommand(new SetParameterCommand(ParameterId.DisplayContrast, programmerSettings.DisplayContrast.Value));
            if (programmerSettings.DisplayBacklight != null)
                AddCommand(new SetParameterCommand(ParameterId.DisplayBacklight, programmerSettings.DisplayBacklight.Value));
            if (programmerSettings.KeyClick != null)
                AddCommand(new SetParameterCommand(ParameterId.KeyClick, programmerSettings.KeyClick.Value.ToByte()));
            if (programmerSettings.ProgrammerName != null)
                AddCommand(new SetParameterCommand(ParameterId.ProgrammerName, programmerSettings.ProgrammerName));
            if (programmerSettings.PowerOffTimeout != null)
                AddCommand(new SetParameterCommand(ParameterId.PowerOffTimeout, programmerSettings.PowerOffTimeout.Value));
            if (programmerSettings.Volume != null)
                AddCommand(new SetParameterCommand(ParameterId.SpeakerVolume, programmerSettings.Volume.Value));
            if (programmerSettings.TimeZone != null)
            {
                var timeZone = programmerSettings.TimeZone;
                AddCommand(new SetParameterCommand(ParameterId.TimeZoneId, timeZone.Id));
                // Convert.ToInt16 throws if the offset does not fit a 16-bit signed value.
                AddCommand(new SetParameterCommand(ParameterId.BaseUtcOffset, Convert.ToInt16(timeZone.BaseUtcOffset)));
                byte daylightSavingTimeType = 0;
                // The type is sent as a byte code: None is 0, Rule is 1 and Fixed is 2. Any other
                // value keeps the initial 0.
                switch (timeZone.DaylightSavingTimeType)
                {
                    case DaylightSavingTimeType.None:
                        daylightSavingTimeType = 0;
                        break;
                    case DaylightSavingTimeType.Rule:
                        daylightSavingTimeType = 1;
                        break;
                    case DaylightSavingTimeType.Fixed:
                        daylightSavingTimeType = 2;
                        break;
                }
                AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeType, daylightSavingTimeType));
                // A DST offset is written only when daylight saving is in use, so a None zone
                // sends just the id, the base offset and the type code.
                if (timeZone.DaylightSavingTimeType != DaylightSavingTimeType.None)
                    AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeOffset, Convert.ToInt16(timeZone.DaylightSavingTimeOffset)));
                if (timeZone.DaylightSavingTimeType == DaylightSavingTimeType.Rule)
                {
                    // A rule zone sends month, week, day of week and hour for both the start and
                    // the end, eight parameters in all. Each is converted to a byte, which throws
                    // outside 0–255.
                    AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeStartMonth, Convert.ToByte(timeZone.DaylightSavingTimeRuleStart.Month)));
                    AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeStartWeek, Convert.ToByte(timeZone.DaylightSavingTimeRuleStart.Week)));
                    // The value is boxed so that Convert.ToByte(object) converts it; for an enum
                    // this yields its numeric value.
                    AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeStartDayOfWeek, Convert.ToByte((object)timeZone.DaylightSavingTimeRuleStart.DayOfWeek)));
                    AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeStartHour, Convert.ToByte(timeZone.DaylightSavingTimeRuleStart.Hour)));
                    AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeEndMonth, Convert.ToByte(timeZone.DaylightSavingTimeRuleEnd.Month)));
                    AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeEndWeek, Convert.ToByte(timeZone.DaylightSavingTimeRuleEnd.Week)));
                    AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeEndDayOfWeek, Convert.ToByte((object)timeZone.DaylightSavingTimeRuleEnd.DayOfWeek)));
                    AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeEndHour, Convert.ToByte(timeZone.DaylightSavingTimeRuleEnd.Hour)));
                }
                else if (timeZone.DaylightSavingTimeType == DaylightSavingTimeType.Fixed)
                {
                    // For a fixed zone both start and end must be set, because .Value on a null
                    // nullable throws. Each is sent as its TotalSeconds value.
                    AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeStart, timeZone.DaylightSavingTimeStart.Value.TotalSeconds));
                    AddCommand(new SetParameterCommand(ParameterId.DaylightSavingTimeEnd, timeZone.DaylightSavingTimeEnd.Value.TotalSeconds));
                }
            }

            // A time zone always queues at least three commands, so this throws only when every
            // setting, the time zone included, was null.
            if (NumberOfRemainingCommands == 0)
                throw new System.ArgumentException("None data are provided to save to the programmer.", nameof(programmerSettings));
        }
    }
}

/*
 * Reads the programmer's settings from the device through twenty parameter reads queued in the
 * constructor. CommandExecuted runs for each finished command, and NumberOfExecutedCommands
 * selects the case that writes the result. Each result is cast and stored on the
 * ProgrammerSettings object created up front. The time zone is built over fourteen steps, and the
 * daylight saving mode read early in that block decides which later values are kept. A failed
 * command returns false, and the settings read before it stay in place.
 */
using Symelor.Garlenor.DTO.Programmer.Content;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using Symelor.Shared.Common.Extensions;
using System;
using Symelor.Shared.Common.Timing;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Tasks.Programmer
{
	/// <summary>
	/// Provides a task to query the settings of the programmer.
	/// </summary>
	public class GetProgrammerSettingsTask : Task
	{
		/// <summary>
		/// Gets the programmer settings.
		/// </summary>
		public ProgrammerSettings ProgrammerSettings { get; private set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="GetProgrammerSettingsTask"/> class.
		/// </summary>
		public GetProgrammerSettingsTask()
		{
			// Created up front so settings that are skipped keep their defaults.
			ProgrammerSettings = new ProgrammerSettings();

			// Display, backlight, key-click and name settings are read first, and their results
			// are handled in cases 1 to 4.
			AddCommand(new GetParameterCommand(ParameterId.DisplayContrast));
			AddCommand(new GetParameterCommand(ParameterId.DisplayBacklight));
			AddCommand(new GetParameterCommand(ParameterId.KeyClick));
			AddCommand(new GetParameterCommand(ParameterId.ProgrammerName));
			// These fourteen time-zone reads must stay together and in this order, because cases 5
			// to 18 build one TimeZoneData step by step and expect each value at a fixed position.
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZone));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneBaseOffset));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeSupport));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeOffset));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeRuleStart));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeRuleStartOccurrence));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeRuleStartDayOfWeek));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeRuleStartHour));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeRuleEnd));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeRuleEndOccurrence));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeRuleEndDayOfWeek));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeRuleEndHour));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeStart));
			AddCommand(new GetParameterCommand(ParameterId.ActiveTimeZoneDaylightSavingTimeEnd));
			// Power-off timeout and volume are read last and map to cases 19 and 20. A command
			// added after them needs a new case and a higher TotalSteps.
			AddCommand(new GetParameterCommand(ParameterId.PowerOffTimeout));
			AddCommand(new GetParameterCommand(ParameterId.Volume));

			// Must match the twenty commands added above.
			TotalSteps = 20;
		}


		/// <summary>
		/// Reaction to the result of the executed command.
		/// </summary>
		protected override bool CommandExecuted(object executedCommand, ResultCodes.CommandResult result)
		{
			// A result other than Successful writes nothing for that command and returns false.
			// Values stored by earlier commands stay on ProgrammerSettings.
			if (result == ResultCodes.CommandResult.Successful)
			{
				// Case numbers follow the command order in the constructor; the time-zone block in
				// cases 5 to 18 is the same sequence as in the clock task, shifted by four.
				switch (NumberOfExecutedCommands)
				{
					case 1:
						var getParameterCommand1 = executedCommand as GetParameterCommand;
						// The as-cast yields null if the command at this position is not a
						// GetParameterCommand. The setting then keeps its prior value instead of
						// throwing.
						if (getParameterCommand1 != null)
						{
							// The cast unboxes ParameterValue, so it succeeds only if the boxed
							// value is this enum or its underlying integral type. Any other boxed
							// type throws InvalidCastException out of CommandExecuted.
							ProgrammerSettings.DisplayContrast = (DisplayContrast)getParameterCommand1.ParameterValue;
						}
						break;
					case 2:
						var getParameterCommand2 = executedCommand as GetParameterCommand;
						if (getParameterCommand2 != null)
						{
							ProgrammerSettings.DisplayBacklight = (DisplayBacklight)getParameterCommand2.ParameterValue;
						}
						break;
					case 3:
						var getParameterCommand3 = executedCommand as GetParameterCommand;
						if (getParameterCommand3 != null)
						{
							// The key click setting comes as a byte and is turned into a flag.
							ProgrammerSettings.KeyClick = ((byte)getParameterCommand3.ParameterValue).ToBoolean();
						}
						break;
					case 4:
						var getParameterCommand4 = executedCommand as GetParameterCommand;
						if (getParameterCommand4 != null)
						{
							// A null ParameterValue passes the string cast and is stored as a null
							// name.
							ProgrammerSettings.ProgrammerName = (string)getParameterCommand4.ParameterValue;
						}
						break;
					case 5:
						var getParameterCommand5 = executedCommand as GetParameterCommand;
						// Unlike the other cases, the time-zone cases have no type check, and
						// cases 6 to 18 assume this object exists, so the time-zone id has to stay
						// the fifth command.
						ProgrammerSettings.TimeZone = new TimeZoneData { Id = (uint)getParameterCommand5.ParameterValue };
						break;
					case 6:
						var getParameterCommand6 = executedCommand as GetParameterCommand;
						// The offset is unboxed as a signed 16-bit value, so a negative offset is
						// kept as read. The clock task adds this same field to UTC as minutes.
						ProgrammerSettings.TimeZone.BaseUtcOffset = (short)getParameterCommand6.ParameterValue;
						break;
					case 7:
						var getParameterCommand7 = executedCommand as GetParameterCommand;
						// The device reports 0 for no daylight saving, 1 for rule-based (dynamic)
						// and 2 for fixed timestamps (static); any other value is logged and
						// treated as 0.
						var dstSupport = (byte)getParameterCommand7.ParameterValue;
						if (dstSupport == 0)
						{
							ProgrammerSettings.TimeZone.DaylightSavingTimeType = DaylightSavingTimeType.NoDaylightSavingTime;
						}
						else if (dstSupport == 1)
						{
							ProgrammerSettings.TimeZone.DaylightSavingTimeType = DaylightSavingTimeType.DynamicDaylightSavingTime;
						}
						else if (dstSupport == 2)
						{
							ProgrammerSettings.TimeZone.DaylightSavingTimeType = DaylightSavingTimeType.StaticDaylightSavingTime;
						}
						else
						{
							// The unknown mode is logged as two hex digits; for example, 3 appears
							// as 0x03.
							if (Logger.IsOn) Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), LogLevel.Error, string.Format("Daylight saving time mode value (0x{0:X2}) is not supported.", dstSupport));
							ProgrammerSettings.TimeZone.DaylightSavingTimeType = DaylightSavingTimeType.NoDaylightSavingTime;
						}
						break;
					case 8:
						// The offset is only stored when the zone has daylight saving.
						if (ProgrammerSettings.TimeZone.DaylightSavingTimeType != DaylightSavingTimeType.NoDaylightSavingTime)
						{
							var getParameterCommand8 = executedCommand as GetParameterCommand;
							ProgrammerSettings.TimeZone.DaylightSavingTimeOffset = (short)getParameterCommand8.ParameterValue;
						}
						break;
					case 9:
						// Cases 9 to 16 act only in dynamic mode. In any other mode, the values
						// read for these positions are dropped, and both rule objects keep
						// whatever they held before.
						if (ProgrammerSettings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand9 = executedCommand as GetParameterCommand;
							// The start rule created here is filled by cases 10 to 12; the end
							// rule from case 13 is filled by cases 14 to 16.
							ProgrammerSettings.TimeZone.DaylightSavingTimeRuleStart = new DaylightSavingTimeRule { Month = (byte)getParameterCommand9.ParameterValue };
						}
						break;
					case 10:
						if (ProgrammerSettings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand10 = executedCommand as GetParameterCommand;
							// Writing into the start rule depends on case 9 having created it.
							// This holds because the mode is set only once, in case 7, so cases 9
							// to 12 all take the same branch.
							ProgrammerSettings.TimeZone.DaylightSavingTimeRuleStart.Week = (byte)getParameterCommand10.ParameterValue;
						}
						break;
					case 11:
						if (ProgrammerSettings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand11 = executedCommand as GetParameterCommand;
							// The byte is cast to System.DayOfWeek, where 0 is Sunday and 6 is
							// Saturday. The cast does no range check, so a value above 6 is stored
							// as an undefined enum value.
							ProgrammerSettings.TimeZone.DaylightSavingTimeRuleStart.DayOfWeek = (DayOfWeek)(byte)getParameterCommand11.ParameterValue;
						}
						break;
					case 12:
						if (ProgrammerSettings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand12 = executedCommand as GetParameterCommand;
							ProgrammerSettings.TimeZone.DaylightSavingTimeRuleStart.Hour = (byte)getParameterCommand12.ParameterValue;
						}
						break;
					case 13:
						if (ProgrammerSettings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand13 = executedCommand as GetParameterCommand;
							ProgrammerSettings.TimeZone.DaylightSavingTimeRuleEnd = new DaylightSavingTimeRule { Month = (byte)getParameterCommand13.ParameterValue };
						}
						break;
					case 14:
						if (ProgrammerSettings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand14 = executedCommand as GetParameterCommand;
							ProgrammerSettings.TimeZone.DaylightSavingTimeRuleEnd.Week = (byte)getParameterCommand14.ParameterValue;
						}
						break;
					case 15:
						if (ProgrammerSettings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand15 = executedCommand as GetParameterCommand;
							ProgrammerSettings.TimeZone.DaylightSavingTimeRuleEnd.DayOfWeek = (DayOfWeek)(byte)getParameterCommand15.ParameterValue;
						}
						break;
					case 16:
						if (ProgrammerSettings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand16 = executedCommand as GetParameterCommand;
							ProgrammerSettings.TimeZone.DaylightSavingTimeRuleEnd.Hour = (byte)getParameterCommand16.ParameterValue;
						}
						break;
					case 17:
						// Cases 17 and 18 act only in static mode, the opposite of cases 9 to 16.
						// In one run of this task, a zone therefore receives either rule data or
						// fixed timestamps, not both.
						if (ProgrammerSettings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.StaticDaylightSavingTime)
						{
							var getParameterCommand17 = executedCommand as GetParameterCommand;
							// Static mode stores absolute start and end timestamps from the raw
							// 32-bit value.
							ProgrammerSettings.TimeZone.DaylightSavingTimeStart = new TimeStamp((uint)getParameterCommand17.ParameterValue);
						}
						break;
					case 18:
						if (ProgrammerSettings.TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.StaticDaylightSavingTime)
						{
							var getParameterCommand18 = executedCommand as GetParameterCommand;
							ProgrammerSettings.TimeZone.DaylightSavingTimeEnd = new TimeStamp((uint)getParameterCommand18.ParameterValue);
						}
						break;
					case 19:
						var getParameterCommand19 = executedCommand as GetParameterCommand;
						// Like cases 1 to 4, the last two settings are guarded by a type check and
						// keep their prior value if the cast yields null.
						if (getParameterCommand19 != null)
						{
							// The timeout is unboxed as an unsigned 32-bit value and stored as
							// read, with no conversion or range check.
							ProgrammerSettings.PowerOffTimeout = (uint)getParameterCommand19.ParameterValue;
						}
						break;
					case 20:
						var getParameterCommand20 = executedCommand as GetParameterCommand;
						if (getParameterCommand20 != null)
						{
							ProgrammerSettings.Volume = (Volume)getParameterCommand20.ParameterValue;
						}
						break;
					default:
						break;
				}

				// True is returned for every successful result, including a position with no
				// matching case, which the default branch ignores.
				return true;
			}

			return false;
		}
	}
}

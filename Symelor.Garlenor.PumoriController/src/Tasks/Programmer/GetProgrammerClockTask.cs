/*
 * Reads the programmer's active time zone settings and then its clock through a fixed sequence of
 * fourteen parameter queries followed by one clock query, all queued in the constructor. As each
 * command finishes, CommandExecuted uses the running count of executed commands to tell which
 * value arrived and copies it into a TimeZoneData object and the UTC timestamp. The daylight
 * saving mode read by the third command decides which of the later results are kept: rule parts
 * only for the dynamic mode, fixed start and end timestamps only for the static mode. LocalClock
 * then derives a local time from the stored UTC clock and zone data.
 */
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.PumoriController.Services.Clock.Commands;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using System;
using Symelor.Shared.Common.Timing;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Tasks.Programmer
{
	/// <summary>
	/// Provides a task to query the clock of the programmer.
	/// </summary>
	public class GetProgrammerClockTask : Task
	{
		/// <summary>
		/// Backing field for TimeZone; it stays null until the first queued command succeeds and
		/// creates the object that all later results are written into.
		/// </summary>
		private TimeZoneData timeZone;

		/// <summary>
		/// Gets the programmer's local clock (timestamp).
		/// </summary>
		public TimeStamp LocalClock
		{
			// The base offset is applied only when a zone was read and its mode is neither dynamic
			// nor static daylight saving; in every other case the UTC value is returned unchanged.
			get
			{
				if (timeZone != null && timeZone.DaylightSavingTimeType != DaylightSavingTimeType.DynamicDaylightSavingTime && timeZone.DaylightSavingTimeType != DaylightSavingTimeType.StaticDaylightSavingTime)
				{
					// BaseUtcOffset is passed as the minutes argument of TimeSpan, e.g. an offset
					// of 60 turns a UTC clock of 10:00 into 11:00, and -300 turns it into 05:00.
					return (TimeStamp)((DateTime)UtcClock + new TimeSpan(0, timeZone.BaseUtcOffset, 0));
				}

				return UtcClock;
			}
		}

		/// <summary>
		/// Gets the programmer's UTC clock (timestamp).
		/// </summary>
		public TimeStamp UtcClock { get; private set; }


		/// <summary>
		/// Gets the programmer's time zone.
		/// </summary>
		public TimeZoneData TimeZone
		{
			get { return timeZone; }
			private set { timeZone = value; }
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="GetProgrammerClockTask"/> class.
		/// </summary>
		public GetProgrammerClockTask()
		{
			// Queue order matters: CommandExecuted identifies each result only by its position, so
			// inserting, removing or reordering a command here shifts every case in that switch.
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
			AddCommand(new GetClockCommand());

			// Matches the fifteen commands queued above.
			TotalSteps = 15;
		}


		/// <summary>
		/// Reaction to the result of the executed command.
		/// </summary>
		protected override bool CommandExecuted(object executedCommand, ResultCodes.CommandResult result)
		{
			// A result that is not successful stores nothing and makes the method return false.
			if (result == ResultCodes.CommandResult.Successful)
			{
				// The count includes the command just finished, so case 1 is the first queued
				// command (the zone id) and case 15 is the clock query.
				switch (NumberOfExecutedCommands)
				{
					case 1:
						var getParameterCommand1 = executedCommand as GetParameterCommand;
						// Creates a fresh zone object; every following case writes into it, so
						// none of them can store a value unless this step succeeded first.
						TimeZone = new TimeZoneData { Id = (uint)getParameterCommand1.ParameterValue };
						break;
					case 2:
						var getParameterCommand2 = executedCommand as GetParameterCommand;
						TimeZone.BaseUtcOffset = (short)getParameterCommand2.ParameterValue;
						break;
					case 3:
						var getParameterCommand3 = executedCommand as GetParameterCommand;
						// Raw mode values are 0 for none, 1 for dynamic and 2 for static daylight
						// saving; for example 3 would be logged and treated as none.
						var dstSupport = (byte)getParameterCommand3.ParameterValue;
						if (dstSupport == 0)
						{
							TimeZone.DaylightSavingTimeType = DaylightSavingTimeType.NoDaylightSavingTime;
						}
						else if (dstSupport == 1)
						{
							TimeZone.DaylightSavingTimeType = DaylightSavingTimeType.DynamicDaylightSavingTime;
						}
						else if (dstSupport == 2)
						{
							TimeZone.DaylightSavingTimeType = DaylightSavingTimeType.StaticDaylightSavingTime;
						}
						else
						{
							if (Logger.IsOn) Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), LogLevel.Error, string.Format("Daylight saving time mode value (0x{0:X2}) is not supported.", dstSupport));
							TimeZone.DaylightSavingTimeType = DaylightSavingTimeType.NoDaylightSavingTime;
						}
						break;
					case 4:
						// The daylight saving offset is only stored when the mode read in case 3
						// is a daylight saving mode; for no daylight saving it stays unset.
						if (TimeZone.DaylightSavingTimeType != DaylightSavingTimeType.NoDaylightSavingTime)
						{
							var getParameterCommand4 = executedCommand as GetParameterCommand;
							TimeZone.DaylightSavingTimeOffset = (short)getParameterCommand4.ParameterValue;
						}
						break;
					case 5:
						// Cases 5 to 8 describe when daylight saving starts; case 5 creates the
						// rule object and cases 6 to 8 set fields on that same object, so they
						// depend on case 5 having run for a dynamic zone.
						if (TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand5 = executedCommand as GetParameterCommand;
							TimeZone.DaylightSavingTimeRuleStart = new DaylightSavingTimeRule { Month = (byte)getParameterCommand5.ParameterValue };
						}
						break;
					case 6:
						if (TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand6 = executedCommand as GetParameterCommand;
							TimeZone.DaylightSavingTimeRuleStart.Week = (byte)getParameterCommand6.ParameterValue;
						}
						break;
					case 7:
						if (TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand7 = executedCommand as GetParameterCommand;
							// The byte is cast straight to System.DayOfWeek, where 0 is Sunday and
							// 6 is Saturday.
							TimeZone.DaylightSavingTimeRuleStart.DayOfWeek = (DayOfWeek)(byte)getParameterCommand7.ParameterValue;
						}
						break;
					case 8:
						if (TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand8 = executedCommand as GetParameterCommand;
							TimeZone.DaylightSavingTimeRuleStart.Hour = (byte)getParameterCommand8.ParameterValue;
						}
						break;
					case 9:
						if (TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand9 = executedCommand as GetParameterCommand;
							// Cases 9 to 12 build the end rule the same way as cases 5 to 8 build
							// the start rule.
							TimeZone.DaylightSavingTimeRuleEnd = new DaylightSavingTimeRule { Month = (byte)getParameterCommand9.ParameterValue };
						}
						break;
					case 10:
						if (TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand10 = executedCommand as GetParameterCommand;
							TimeZone.DaylightSavingTimeRuleEnd.Week = (byte)getParameterCommand10.ParameterValue;
						}
						break;
					case 11:
						if (TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand11 = executedCommand as GetParameterCommand;
							TimeZone.DaylightSavingTimeRuleEnd.DayOfWeek = (DayOfWeek)(byte)getParameterCommand11.ParameterValue;
						}
						break;
					case 12:
						if (TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.DynamicDaylightSavingTime)
						{
							var getParameterCommand12 = executedCommand as GetParameterCommand;
							TimeZone.DaylightSavingTimeRuleEnd.Hour = (byte)getParameterCommand12.ParameterValue;
						}
						break;
					case 13:
						if (TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.StaticDaylightSavingTime)
						{
							var getParameterCommand13 = executedCommand as GetParameterCommand;
							// Cases 13 and 14 hold fixed start and end moments as raw 32-bit
							// timestamps and are kept only for the static mode.
							TimeZone.DaylightSavingTimeStart = new TimeStamp((uint)getParameterCommand13.ParameterValue);
						}
						break;
					case 14:
						if (TimeZone.DaylightSavingTimeType == DaylightSavingTimeType.StaticDaylightSavingTime)
						{
							var getParameterCommand14 = executedCommand as GetParameterCommand;
							TimeZone.DaylightSavingTimeEnd = new TimeStamp((uint)getParameterCommand14.ParameterValue);
						}
						break;
					case 15:
						var getClockCommand = executedCommand as GetClockCommand;
						// The clock is read last, after all zone data, and is stored as UTC;
						// LocalClock derives the local value from it on each access.
						UtcClock = getClockCommand.CurrentClock;
						break;
					default:
						break;
				}

				return true;
			}

			return false;
		}
	}
}

/*
 * Builds a DaylightSavingTimeRule from four raw bytes and is called as an extension on the month
 * byte. Only the day-of-week byte is translated; month, week and hour are passed through as they
 * are.
 */
using System;
using System.Linq;
using System.Reflection;

using Symelor.Garlenor.DTO.Timing;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController
{
    /// <summary>
    /// Converts all values received from some other interface to pumori's internal values.
    /// </summary>
    static class InterfaceConverter
    {
        /// <summary>
        /// Converts the actuator's <seealso cref="DaylightSavingTimeRule"/> to <seealso cref="DaylightSavingTimeRule"/>.
        /// </summary>
        /// <param name="month"></param>
        /// <param name="week"></param>
        /// <param name="dayOfWeek"></param>
        /// <param name="hour"></param>
        /// <returns></returns>
        internal static DaylightSavingTimeRule ToDaylightSavingTimeRule(this byte month, byte week, byte dayOfWeek, byte hour)
        {
            DayOfWeek dow;
            // Maps 0 to 6 onto DayOfWeek from Sunday to Saturday, so 0 gives Sunday and 3 gives
            // Wednesday.
            switch (dayOfWeek)
            {
                case (byte)0: dow = DayOfWeek.Sunday; break;
                case (byte)1: dow = DayOfWeek.Monday; break;
                case (byte)2: dow = DayOfWeek.Tuesday; break;
                case (byte)3: dow = DayOfWeek.Wednesday; break;
                case (byte)4: dow = DayOfWeek.Thursday; break;
                case (byte)5: dow = DayOfWeek.Friday; break;
                case (byte)6: dow = DayOfWeek.Saturday; break;
                // A value above 6 does not throw; it is logged as a warning when logging is on and
                // then replaced.
                default:
                    string errorMessage = string.Format("This value ({0}) is not supported for the day of week.", dayOfWeek);
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Warn, errorMessage);
                    }
                    // Falls back to Sunday, so an input of 7 yields the same rule as an input of
                    // 0.
                    dow = DayOfWeek.Sunday;
                    break;
            }

            return new DaylightSavingTimeRule(month, week, dow, hour);
        }
    }
}

/*
 * Queues a single SetClockCommand carrying a UTC time, converting a local timestamp first.
 */
using System;
using Symelor.Garlenor.PumoriController.Services.Clock.Commands;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.PumoriController.Tasks.Programmer
{
    public class SetProgrammerClockTask : Task
    {
        internal TimeStamp LocalClock { get; private set; }
        internal TimeStamp UtcClock { get; private set; }

        public SetProgrammerClockTask(TimeStamp clock, bool isLocalClock)
        {
            if (isLocalClock)
            {
                // The UTC offset in effect at that moment is subtracted, so 14:00 local at UTC+2
                // is sent as 12:00.
                var offset = TimeZoneInfo.Local.GetUtcOffset((DateTime)clock);
                clock = (TimeStamp)((DateTime)clock - offset);
            }
            AddCommand(new SetClockCommand(clock));
        }
    }

}

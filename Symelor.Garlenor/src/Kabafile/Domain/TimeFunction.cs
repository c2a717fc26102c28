using System;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// TimeFunction Class implements the <see cref="TimeFZ">TimeFZ</see> Container.
    /// This class handles TimeWindowCollection with additional timePro Property
    /// The Property represents Hardware supported Time Pro windows collection like
    /// Standard, Office, DayNight, DayNightDrive or NoWeekend.
    /// Combine with No TimeWindows or TimeFZ for DayNight or DayNightDrive
    /// </summary>
    public class TimeFunction : TimeFZ
    {
        /// <summary>
        /// predefined TimeProFunctions
        /// </summary>
        public enum TimeProFunction
        {
            /// <summary>
            /// Standard will be disabled on weekend and holidays (7:00 am - 7:00 pm), automatically defined when LockMode.Standard Selected
            /// </summary>
            Standard = 0,
            /// <summary>
            /// Office will be disabled on weekend and holidays (7:00 am - 7:00 pm), automatically defined if LockModeOffice Selected
            /// </summary>
            Office = 1,
            /// <summary>
            /// DayNight will be enabled just in window between 8:00 pm and 8:00 am
            /// </summary>
            DayNight = 2,
            /// <summary>
            /// DayNightDrive will be enabled just on window between 6:00 am and 8:00 pm and between 8:00 pm 6:00 am
            /// </summary>
            DayNightDrive = 3,
            /// <summary>
            /// OfficeIndividual Standard TimeWindowCollection combined with the effect of Office
            /// Look relativ to Time (Recreation) Time Calculation on the first processing TimeWindow
            /// Available for TimeTransmitter or Terminal in V4 to store the calculated - individual office profile
            /// </summary>
            OfficeIndividual = 4,
        }

        private TimeProFunction _Function;
        private Byte? _TimeProRecreationTime;

        /// <summary>
        /// Function of TimeFunction
        /// </summary>
        public TimeProFunction Function
        {
            get { return _Function; }
            set { _Function = value; }
        }

        /// <summary>
        /// TimeProRecreationTime as Type from values from 2 till 240 on cylinder
        /// and 2 till 23 on TimeTransmitter
        /// </summary>
        public Byte? TimeProRecreationTime
        {
            get { return _TimeProRecreationTime; }
            set { _TimeProRecreationTime = value; }
        }

        /// <summary>
        /// Gets or sets the time windows.
        /// </summary>
        /// <value>
        /// The time windows.
        /// </value>
        public int TimeWindowsVersion
        {
            // This forwards to TimeWindowList, so it throws if no list is set, as with the
            // parameterless constructor.
            get { return this.TimeWindowList.Version; }
            set { this.TimeWindowList.Version = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeFunction"/> class.
        /// </summary>
        public TimeFunction()
        {
            //NOP default constructor for BinaryOnly
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeFunction"/> class.
        /// </summary>
        /// <param name="timeWindowList">TimeWindowList as TimeWindowCollection</param>
        /// <param name="function">TimeProfunction as defined in Enumeration for example TimeProFunction.Standard or TimeProFunction.Office</param>
        /// <param name="recreationTime">TimeProCalculationRecreationTime in Seconds from 2 till 240</param>
        public TimeFunction(TimeWindowCollection timeWindowList, TimeProFunction function, UInt16? recreationTime)
            : base(timeWindowList)
        {
            // Assigns the same list the base constructor received.
            this.TimeWindowList = timeWindowList;
            if (recreationTime != null)
            {
                // The byte cast truncates values above 255; for example, 300 becomes 44. The
                // documented range is 2 to 240, but it is not checked here.
                this.TimeProRecreationTime = (byte)recreationTime;
            }
            else
            {
                this.TimeProRecreationTime = null;
            }

            Function = function;
        }
    }
}

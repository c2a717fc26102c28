using System;
using System.Collections.Generic;

using Symelor.Garlenor.DTO.Actuator;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes a Daylight Saving Time date . E.g last Sunday of March.
    /// </summary>
    public class DaylightSavingTimeDate
    {

        // --------------------------------------------------------------------------------
        // P R O P E R T I E S 
        // --------------------------------------------------------------------------------


        private byte _Month;
        /// <summary>
        /// The month 1..12
        /// </summary>
        public byte Month
        {
            get { return _Month; }
            set
            {
                // Values outside 1..12 are ignored without error and the old value stays; a new
                // instance therefore keeps Month 0.
                if (value > 0 && value < 13)
                {
                    _Month = value;
                }
            }
        }

        private byte _Week;
        /// <summary>
        /// Number of the week in the given month. 0 is last week in the month
        /// </summary>
        public byte Week
        {
            get { return _Week; }
            set
            {
                // Only 1..6 is stored; 0 and larger values are ignored without error. A stored
                // Week of 0 is treated as the last week by TurnDayByYear.
                if (value > 0 && value < 7)
                {
                    _Week = value;
                }
            }
        }


        private DayOfWeek _Day;
        /// <summary>
        /// The day of the week (e.g. Sunday
        /// </summary>
        public DayOfWeek Day
        {
            get { return _Day; }
            set { _Day = value; }
        }

        private byte _Hour;
        /// <summary>
        /// The hour of the timechange.
        /// </summary>
        public byte Hour
        {
            get { return _Hour; }
            set
            {
                // Values of 24 and above are ignored without error.
                if (value >= 0 && value < 24)
                {
                    _Hour = value;
                }
            }
        }

        /// <summary>
        /// Calculate devolved dates 
        /// </summary>
        public DateTime NextDate
        {
            get
            {
                // An inactive rule gives DateTime.MinValue.
                if (Active)
                {
                    // This year's change is returned unless it already lies before now; then next
                    // year's is returned.
                    DateTime rueckdatum = TurnDay(0);
                    if (rueckdatum < DateTime.Now)
                    {
                        rueckdatum = TurnDay(1);
                    }
                    return rueckdatum;
                }
                return DateTime.MinValue;
            }
        }
        public DateTime PrevDate
        {
            get
            {
                if (Active)
                {
                    DateTime rDate = TurnDay(0);

                    // Mirror of NextDate: if this year's change still lies ahead, last year's is
                    // returned.
                    if (rDate > DateTime.Now)
                    {
                        rDate = TurnDay(-1);
                    }

                    return rDate;
                }
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// Helper method to check the validity of the time rule
        /// </summary>
        internal bool Active
        {
            get
            {
                // Active when any of Hour, Day or Month is nonzero; Week is not considered. Sunday
                // is 0, so a rule in month 3 on Sunday at hour 0 still counts as active.
                return (_Hour != 0) || (_Day != 0) || (_Month != 0);
            }
        }
        // --------------------------------------------------------------------------------
        // C O N S T R U C T O R S 
        // --------------------------------------------------------------------------------
        internal DaylightSavingTimeDate(byte month, byte week, DayOfWeek day, byte hour)
        {
            Month = month;
            Week = week;
            Day = day;
            Hour = hour;
        }
        internal DaylightSavingTimeDate(string month, string week, string day, string hour)
        {
            // Convert.ToByte throws on non-numeric or out-of-range text. In-range values that the
            // setters reject are ignored without error, and the Day cast stores values above 6
            // unchecked.
            Month = Convert.ToByte(month);
            Week = Convert.ToByte(week);
            Day = (DayOfWeek)Convert.ToByte(day);
            Hour = Convert.ToByte(hour);
        }

        public DaylightSavingTimeDate()
        {
            Month = 0;
            Week = 0;
            Day = DayOfWeek.Sunday;
            Hour = 0;

        }

        public override string ToString()
        {
            return "M=" + Month.ToString() + " W=" + Week.ToString() + " D=" + Day.ToString() + " H=" + Hour.ToString();
        }

        public DateTime GetTurnDay(int year)
        {
            return TurnDayByYear(year);
        }

        // --------------------------------------------------------------------------------
        // L O C A L    F U N C T I O N S 
        // --------------------------------------------------------------------------------
        /// <summary>
        /// calculation of start date.
        /// </summary>
        ///<param name="year">Year for calculations</param>
        ///<returns>Date</returns>
        private DateTime TurnDayByYear(int year)
        {
            // Month must be 1..12 here; a rule left at Month 0 makes the DateTime constructor
            // throw ArgumentOutOfRangeException.
            DateTime firstDay = new DateTime(year, Month, 1, 0, 0, 0);
            List<DateTime> dayList = new List<DateTime>();

            // Scans 31 days from the 1st; days that spill into the next month are skipped by the
            // month check.
            for (int i = 0; i < 31; i++)
            {
                DateTime actDate = firstDay + new TimeSpan(i, 0, 0, 0);
                if (actDate.Month == firstDay.Month) // Check Actual Month
                {
                    if (actDate.DayOfWeek == Day)
                    {
                        dayList.Add(actDate);
                    }
                }
            }

            int nWeek = Week;
            if (Week == 0)
            {
                nWeek = dayList.Count;
            }

            // A Week larger than the number of matching weekdays picks the last one. Example:
            // Sundays on the 3rd, 10th, 17th, 24th and 31st; Week 2 gives the 10th and Week 6
            // gives the 31st.
            if (nWeek > dayList.Count)
            {
                firstDay = dayList[dayList.Count - 1]; // Last day of month
            }
            else
            {
                firstDay = dayList[nWeek - 1];
            }
            // Only whole hours are added; the change always happens at minute 0.
            firstDay += new TimeSpan(_Hour, 0, 0); 
            return firstDay;
        } // --- End of sub TurnDay ---

        private DateTime TurnDay(int yearOffset)
        {
            // Based on the local current year.
            int year = DateTime.Now.Year + yearOffset;
            return TurnDayByYear(year);
        }

    } // End of class DaylightSavingTimeDate
} // --- End of namespace ---

namespace Symelor.Garlenor.Common.Timing
{
	/// <summary>
	/// Class to make a <see cref="Week"/> / <see cref="Year"/> combination.
	/// </summary>
    public class WeekYear
    {
    	/// <summary>
    	/// Gets or sets the week.
    	/// </summary>
    	/// <value>
    	/// The week.
    	/// </value>
    	public int Week {get; set;}
    	
    	/// <summary>
		/// Gets or sets the year.
		/// </summary>
		/// <value>
		/// The year.
		/// </value>
	public int Year {get; set;}

	/// <summary>
	/// Initializes a new instance of the <see cref="WeekYear"/> class.
	/// </summary>
	public WeekYear()
        {
        }
    
        /// <summary>
        /// Initializes a new instance of the <see cref="WeekYear"/> class.
        /// </summary>
        /// <param name="week">The week.</param>
        /// <param name="year">The year.</param>
        public WeekYear(int week, int year)
        {
            // No range check is applied, so any week and year values are stored as given; callers
            // must validate them.
            Week = week;
            Year = year;
        }
    }
}

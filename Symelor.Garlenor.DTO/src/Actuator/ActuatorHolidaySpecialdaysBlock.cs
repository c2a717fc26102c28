using System.Collections.Generic;
using System.Runtime.Serialization;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Blocck of HolidaySpecialDays. This is a block with
    /// <remarks><para>Up to 30 (<see cref="ActuatorFieldElementCounts.TimeRangesPerHolidaySpecialDayConfiguration"/>) holidays</para>
    ///         <para>Up to 30 (<see cref="ActuatorFieldElementCounts.TimeRangesPerHolidaySpecialDayConfiguration"/>) special days</para>
    ///         <para>Up to 30 (<see cref="ActuatorFieldElementCounts.TimeRangesPerHolidaySpecialDayConfiguration"/>) time ranges</para>
    /// </remarks>
    public class ActuatorHolidaySpecialdaysBlock
    {
        /// <summary>
        /// List of independent special days
        /// </summary>
        /// <remarks>
        /// This list has to be set up properly according to the TimePro documentation of the RS25
        /// </remarks>
        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public List<TimeStampRange> SpecialDays1 { get; set; }

        /// <summary>
        /// List of independent special days
        /// </summary>
        /// <remarks>
        /// This list has to be set up properly according to the TimePro documentation of the RS25
        /// </remarks>
        [PD1460Compatible]
        [DataMember]
        public List<TimeStampRange> SpecialDays2 { get; set; }

        /// <summary>
        /// List of independent special days
        /// </summary>
        /// <remarks>
        /// This list has to be set up properly according to the TimePro documentation of the RS25
        /// </remarks>
        [PD1364Compatible]
        [PD1460Compatible]
        [DataMember]
        public List<TimeStampRange> Holidays { get; set; }
    }
}

using System;

using Symelor.Garlenor.DTO.Actuator;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes Daylight Saving Time rules.
    /// </summary>
    public class DaylightSavingTimeRule
    {

        // --------------------------------------------------------------------------------
        // P R O P E R T I E S   P R I V A T E
        // --------------------------------------------------------------------------------

        private byte _Flags;
        private DaylightSavingTimeDate _Start;
        private DaylightSavingTimeDate _End;
        /// <summary>
        /// Set to true by every property setter; only the parameterless constructor leaves it
        /// false.
        /// </summary>
        private bool _DataSet;

        // --------------------------------------------------------------------------------
        // P R O P E R T I E S   P U B L I C
        // --------------------------------------------------------------------------------
        /// <summary>
        /// Checks if DST finalization variables are set
        /// </summary>
        public bool DataValid { get { return _DataSet; } }

        /// <summary>
        /// Stores the raw byte, but HandleDST reads only bit 0.
        /// </summary>
        [Obsolete("Only use HandleDST")]
        public byte Flags 
        { get { return _Flags; } set { _DataSet = true; _Flags = value; } }

        internal byte FlagsInternal 
        { get { return _Flags; } set { _DataSet = true; _Flags = value; } }

        private const byte HandleDstValue = 1;
        public bool HandleDST 
        { get { return (_Flags & HandleDstValue) > 0; }
          // Writing HandleDST replaces the whole flag byte with 1 or 0, so any other bits set
          // through FlagsInternal are lost.
          set { _DataSet = true; if (value) _Flags = HandleDstValue; else _Flags = 0x00; } }

        public DaylightSavingTime DaylightSavingTimeType
        {
            get { return HandleDST? DaylightSavingTime.Enabled : DaylightSavingTime.Disabled; }
            set
            {
                switch (value)
                {
                    case DaylightSavingTime.Disabled: HandleDST = false; break;
                    case DaylightSavingTime.Enabled: HandleDST = true; break;
                    // Only Enabled and Disabled are accepted; any other value throws.
                    default: throw new ArgumentException("Invalid DaylightSavingTimeType: " + value.ToString());
                }
            }
        }
        /// <summary>
        /// Gets/Sets Start of daylight savings time
        /// </summary>
        public DaylightSavingTimeDate Start 
        { get { return _Start; } set { _DataSet = true; _Start = value; } }
        /// <summary>
        /// Gets/Sets the end of daylight savings time
        /// </summary>
        public DaylightSavingTimeDate End 
        { get { return _End; } set { _DataSet = true; _End = value; } }

        // --------------------------------------------------------------------------------
        // C O N S T R U C T O R S 
        // --------------------------------------------------------------------------------
        internal DaylightSavingTimeRule(ushort timeZoneIndex, bool handleDst)
        {
            // For an unknown time zone index, Start and End come from an empty rule and are
            // therefore null.
            WorldTimeZone world = WorldTimeZone.GetWorldTimeZone(timeZoneIndex);
            DaylightSavingTimeRule dstRule;
            if (world == null)
                dstRule = new DaylightSavingTimeRule();
            else
                dstRule = world.DaylightSavingTimeRule;
            Start = dstRule.Start;
            End = dstRule.End;
            // HandleDST is set after Start and End and so overrides nothing taken from the zone;
            // only Start and End are taken over.
            HandleDST = handleDst && dstRule.Start != null && dstRule.End != null;
            _DataSet = true;
        }

        public DaylightSavingTimeRule(DaylightSavingTimeDate start, DaylightSavingTimeDate end)
        {
            // DST is handled only when both dates are active; start and end must not be null.
            HandleDST = (start.Active && end.Active);
            this.Start = start;
            this.End = end;
            _DataSet = true;
        }

        internal DaylightSavingTimeRule(byte flags, DaylightSavingTimeDate start, DaylightSavingTimeDate end)
        {
            // Keeps all bits of the flag byte as given.
            FlagsInternal = flags;
            this.Start = start;
            this.End = end;
            _DataSet = true;
        }

        /// <summary>
        /// DataValid stays false until any property is set.
        /// </summary>
        public DaylightSavingTimeRule()
        {
            // Uncompleted rule
            _DataSet = false;
        }

        /// <summary>
        /// Check if date is within dst-range.
        /// </summary>
        /// <param name="date">date to check if dst is active</param>
        /// <returns>True if DST is active for the passed date</returns>
        public bool DstRuleApplies(DateTime date)
        {
            // Start and End are dereferenced only after this check, so a rule with HandleDST false
            // never needs them.
            if (!HandleDST) return false;

            // Both change dates are computed for the year of the checked date.
            DateTime start = _Start.GetTurnDay(date.Year);
            DateTime end = _End.GetTurnDay(date.Year);

            // The comparisons are strict, so the exact change instants count as outside DST.
            if (start < end)
            {
                // Northern Hemisphere
                if (start < date && date < end)
                {
                    return true;
                }
            }
            else
            {
                // Southern Hemisphere
                if (date > start || date < end)
                {
                    return true;
                }
            }

            return false;
        }

        public override string ToString()
        {
            if (HandleDST)
            {
                return "DST Start: " + _Start.ToString() + " DST End: " + _End.ToString();
            }
            else return "No DST";
        }


    } //--- End of class DaylightSavingTimeRule ---
} //--- End of namespace ---

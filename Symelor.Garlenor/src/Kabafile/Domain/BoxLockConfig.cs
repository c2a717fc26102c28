using System;

using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Describes the configuration of an actuator to be able to
    /// communicate, identify and open boxes.
    /// </summary>
    public class BoxLockConfig
    {
        #region Properties

        /// <summary>
        /// Upper bound for MaximalUsageDuration: 44 days 23 h 59 min. Exactly this value is still
        /// accepted.
        /// </summary>
        private static readonly TimeSpan UDMaxUsageSpanLimit = new TimeSpan(44, 23, 59, 0, 0);

        private byte[] _SegmentSearchString;
        /// <summary>
        /// Gets / sets the search string for boxes
        /// </summary>
        public byte[] SegmentSearchString
        {
            get { return _SegmentSearchString; }
            set
            {
                // Null, empty, or longer than 7 bytes throws and leaves the previous value. The
                // array is stored by reference.
                if (value == null || (value.Length < 1 || value.Length > 7))
                {
                    throw new ArgumentException("Invalid value for SegmentSearchString");
                }
                _SegmentSearchString = value;
            }
        }

        internal byte[] FileSegmentSearchString
        {
            get
            {
                // The file form is length-prefixed: {0xAA, 0xBB} becomes {0x02, 0xAA, 0xBB}.
                byte[] searchString = new byte[_SegmentSearchString.Length + 1];
                searchString[0] = (byte)_SegmentSearchString.Length;
                for (int i = 0; i < _SegmentSearchString.Length; i++)
                    searchString[i + 1] = _SegmentSearchString[i];
                return searchString;
            }
            set
            {
                // The length comes from the first byte and the 1..7 check of the public setter is
                // skipped; bytes after the stated length are ignored, and an array shorter than 1
                // + length throws IndexOutOfRangeException.
                _SegmentSearchString = new byte[value[0]];
                for (int i = 0; i < _SegmentSearchString.Length; i++)
                    _SegmentSearchString[i] = value[i + 1];
            }
        }

        private ushort _SegmentOffset;
        /// <summary>
        /// Gets / sets the offset to be applied when compare
        /// the search string with the read data
        /// </summary>
        public ushort SegmentOffset
        {
            get { return _SegmentOffset; }
            set { _SegmentOffset = value; }
        }

        /// <summary>
        /// Gets / sets the time interval (time range) when the box lock
        /// can be opened
        /// </summary>
        public TimeRange OperationTime
        {
            get
            {
                // Yields null unless both start and end are set.
                if (OperationTimeStart != null && OperationTimeEnd != null)
                {
                    return new TimeRange((Shared.Common.Timing.Time)(OperationTimeStart.Value), (Shared.Common.Timing.Time)(OperationTimeEnd.Value));

                }
                return null;
            }
            set
            {
                // Null clears both ends; a non-null range must have non-null StartTime and
                // EndTime.
                OperationTimeStart = value == null ? null : (Time)(value.StartTime.Value);
                OperationTimeEnd = value == null ? null : (Time)(value.EndTime.Value);
            }
        }

        private Time _OperationTimeStart;
        /// <summary>
        /// Gets / sets the time of day where the intelligent box can be opened
        /// </summary>
        public Time OperationTimeStart
        {
            get { return _OperationTimeStart; }
            set { _OperationTimeStart = value; }
        }

        private Time _OperationTimeEnd;
        /// <summary>
        /// Get / sets the time of day where the intelligent box can be opened
        /// </summary>
        public Time OperationTimeEnd
        {
            get { return _OperationTimeEnd; }
            set { _OperationTimeEnd = value; }
        }

        internal byte[] OperationTimeWindow
        {
            get
            {
                if (OperationTimeStart == null || OperationTimeEnd == null)
                    return null;

                // Four bytes: start hour, start minute, end hour, end minute; seconds are dropped.
                // Example: 07:30 to 18:00 gives {7, 30, 18, 0}.
                return new byte[]
                {
                    (byte) OperationTimeStart.Hour,
                    (byte) OperationTimeStart.Minute,
                    (byte) OperationTimeEnd.Hour,
                    (byte) OperationTimeEnd.Minute
                };
            }
            set
            {
                // Needs at least 4 bytes; seconds are set to 0.
                OperationTimeStart = new Time(value[0], value[1], 0);
                OperationTimeEnd = new Time(value[2], value[3], 0);
            }
        }

        private TimeSpan? _MaximalUsageDuration;
        /// <summary>
        /// Gets / sets the maximal use duration of the intelligent box
        /// </summary>
        public TimeSpan? MaximalUsageDuration
        {
            get { return _MaximalUsageDuration; }
            set
            {
                // Null means no limit. A value above the limit throws and leaves the previous
                // value.
                if (value.HasValue)
                {
                    if (value > UDMaxUsageSpanLimit)
                        throw new ArgumentException("Only values up to 44d 23h 59m are allowed");
                }
                _MaximalUsageDuration = value;
            }
        }

        private BoxLockConfig.TimeFunctions _TimeFunction;
        /// <summary>
        /// Gets / sets the time function of the intelligent box
        /// </summary>
        public BoxLockConfig.TimeFunctions TimeFunction
        {
            get { return _TimeFunction; }
            set { _TimeFunction = value; }
        }

        private uint? _BoxNumber;
        /// <summary>
        /// Gets / sets the box number
        /// </summary>
        /// <remarks>The box number is 24 bit</remarks>
        public uint? BoxNumber
        {
            get { return _BoxNumber; }
            set { _BoxNumber = value; }
        }

        /// <summary>
        /// Defines the operation mode of the intelligent box
        /// </summary>
        public enum OperationModes
        {
            Toggle = 1, Mixed = 2, Standard = 3
        }

        private BoxLockConfig.OperationModes _OperationMode;
        /// <summary>
        /// Gets / sets the the intelligent box operation mode
        /// </summary>
        public BoxLockConfig.OperationModes OperationMode
        {
            get { return _OperationMode; }
            set
            {
                // A value outside the enum, such as (OperationModes)0, is stored as Standard
                // instead of throwing.
                switch (value)
                {
                    case BoxLockConfig.OperationModes.Toggle:
                    case BoxLockConfig.OperationModes.Mixed:
                    case BoxLockConfig.OperationModes.Standard:
                        _OperationMode = value;
                        break;
                    default:
                        _OperationMode = BoxLockConfig.OperationModes.Standard;
                        break;
                }
            }
        }

        public enum TimeFunctions
        {
            /// <summary>
            /// None is 1 and the rest follow implicitly: OpensManual = 2, UserOpensOnly = 3,
            /// UserHasNoRights = 4, MaximalUsageDuration = 5.
            /// </summary>
            None = 1, OpensManual, UserOpensOnly, UserHasNoRights, MaximalUsageDuration
        }

        #endregion

        #region Constructors

        public BoxLockConfig()
        {
            // Defaults: Standard mode, offset 4, a 3-byte search string and no time function.
            // Operation times, maximal usage duration and box number stay null.
            OperationMode = OperationModes.Standard;
            SegmentOffset = 4;
            // Goes through the public setter, so the 1..7 length check applies to the default as
            // well.
            SegmentSearchString = new byte[]
            {
                0x06,
                0x65,
                0x0A,
            };
            TimeFunction = TimeFunctions.None;
        }

        #endregion
    }
}

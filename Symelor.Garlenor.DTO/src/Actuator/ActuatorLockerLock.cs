using System;
using System.Linq;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.DTO.Utility;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// The Lock section of E008.R001 Locker lock configuration.
    /// </summary>
    [Serializable]
    [PD1364Compatible]
    [PD1460Compatible]
    public class ActuatorLockerLock: IStringBuilderAppendable
    {
        #region Private Member
        /// <summary>
        /// If this array has 0 bytes lenght, no segment specification 
        /// is done and in consequence no check is performed.
        /// </summary>
        private byte[] _SegmentSearchString;

        /// <summary>
        /// Offset of the segment in the transponder.
        /// </summary>
        private ushort _SegmentOffset;

        /// <summary>
        /// Time range in which a medium assigned to this configuration 
        /// is accepted (<see cref="LockerlockTimeMode"/> must not equal <see cref="LockerlockTimeMode.None"/>).
        /// </summary>
        private TimeRange _OperationTime;

        /// <summary>
        /// Maximum time for that a Locker is authorized
        /// (<see cref="LockerlockTimeMode"/> must equal <see cref="LockerlockTimeMode.Maximum"/>).
        /// </summary>
        /// <value>
        /// If <see cref="TimeMode"/> does not equal <see cref="LockerlockTimeMode.Maximum"/>, this
        /// is ignored and should be Null. On an actuator only minutes are transported since an actuator has
        /// no knowledge about date or year up; so seconds and milliseconds are always zero.
        /// <para>A usage length of zero means that the user was authorized from close up to close down(00:00-23:59).</para>
        /// <para>Setting seconds or milliseconds to anything differnt from zero is not permitted</para>
        /// <para>Setting years, months or days to anything differnt from zero is not permitted</para>
        /// </value>
        private TimeSpan? _MaximumUsageDuration;

        /// <summary>
        /// Locker number that is displayed to the user (<see cref="LockerlockTimeMode"/> must equal <see cref="LockerlockTimeMode.Steps"/>).
        /// </summary>
        /// <value>
        /// Null, if <see cref="TimeMode"/> does not equal <see cref="LockerlockTimeMode.Steps"/>; otherwise the number.
        /// </value>
        private uint? _LockerNumber;

        /// <summary>
        /// TimeControl.
        /// </summary>
        /// <value>
        /// volatile: Reading a value of 'None' indices that the Standard Phase configuration is handled over to the next configuration.
        /// </value>
        private LockerlockTimeMode _TimeMode;

        /// <summary>
        /// Locker lock work mode.
        /// </summary>
        /// <value>
        /// volatile: There is an overwrite, based on 2 bit Auth value in Auth9701
        /// </value>
        private LockerlockOperationMode _OperationMode;

        #endregion

        #region Public Properties

        /// <summary>
        /// If this array has 0 bytes lenght, no segment specification 
        /// is done and in consequence no check is performed.
        /// </summary>
        [PD1364Compatible]
        public byte[] SegmentSearchString
        {
            get { return _SegmentSearchString; }
            set { _SegmentSearchString = value; }
        }

        /// <summary>
        /// Offset of the segment in the transponder.
        /// </summary>
        [PD1364Compatible]
        public ushort SegmentOffset
        {
            get { return _SegmentOffset; }
            set { _SegmentOffset = value; }
        }

        /// <summary>
        /// Time range in which a medium assigned to this configuration 
        /// is accepted (<see cref="LockerlockTimeMode"/> must not equal <see cref="LockerlockTimeMode.None"/>).
        /// </summary>
        [PD1364Compatible]
        [PD1460Compatible]
        public TimeRange OperationTime
        {
            get { return _OperationTime; }
            set { _OperationTime = value; }
        }

        /// <summary>
        /// Maximum time for that a Locker is authorized
        /// (<see cref="LockerlockTimeMode"/> must equal <see cref="LockerlockTimeMode.Maximum"/>)
        /// </summary>
        /// <value>
        /// If <see cref="TimeMode"/> does not equal <see cref="LockerlockTimeMode.Maximum"/>, this
        /// is ignored and should be Null. On an actuator only minutes are transported since an actuator has
        /// no knowledge about date or year up; so seconds and milliseconds are always zero.
        /// <para>A usage length of zero means that the user was authorized from close up to close down(00:00-23:59).</para>
        /// <para>Setting seconds or milliseconds to anything differnt from zero is not permitted</para>
        /// <para>Setting years, months or days to anything differnt from zero is not permitted</para>
        /// </value>
        [PD1364Compatible]
        [PD1460Compatible]
        public TimeSpan? MaximumUsageDuration
        {
            get { return _MaximumUsageDuration; }
            set { _MaximumUsageDuration = value; }
        }
        
        /// <summary>
        /// Locker number that is displayed to the user (<see cref="LockerlockTimeMode"/> must equal <see 
        /// cref="LockerlockTimeMode.Steps"/>).
        /// </summary>
        /// <value>
        /// Null, if <see cref="TimeMode"/> does not equal <see cref="LockerlockTimeMode.Steps"/>; otherwise the number.
        /// </value>
        [PD1364Compatible]
        [PD1460Compatible]
        public uint? LockerNumber
        {
            get { return _LockerNumber; }
            set { _LockerNumber = value; }
        }

        /// <summary>
        /// TimeControl.
        /// </summary>
        /// <value>
        /// volatile: Reading a value of 'None' indices that the Standard Phase configuration is handled over to the next configuration.
        /// </value>
        [PD1364Compatible]
        [PD1460Compatible]
        public LockerlockTimeMode TimeMode
        {
            get { return _TimeMode; }
            set { _TimeMode = value; }
        }

        /// <summary>
        /// Locker lock work mode
        /// </summary>
        /// <value>
        /// volatile: There is an overwrite, based on 2 bit Auth value in Auth9701
        /// </value>
        [PD1364Compatible]
        [PD1460Compatible]
        public LockerlockOperationMode OperationMode
        {
            get { return _OperationMode; }
            set { _OperationMode = value; }
        }
        #endregion

        /// <summary>
        /// C'tor to set up some defaults.
        /// </summary>
        public ActuatorLockerLock()
        {
            // Defaults give a standard locker with no time control, so the time related fields
            // below stay unused until TimeMode changes.
            this.OperationMode = LockerlockOperationMode.Standard;
            // None hands the standard phase setup on to the next configuration, so a fresh
            // instance adds no time limit.
            this.TimeMode = LockerlockTimeMode.None;
        }

        #region Public Methods


        /// <summary>
        /// Add info about this configuration element formatted to an existing StringBuilder.
        /// </summary>
        public StringBuilder Append(StringBuilder text)
        {
            // The dump has no indent and omits the segment search string and offset.
            InfoBuilder.AddInfoLine(text, "OperationMode       : {0}", OperationMode);
            InfoBuilder.AddInfoLine(text, "TimeMode            : {0}", TimeMode);
            // OperationTime applies only when TimeMode is not None and is printed whatever the
            // mode.
            InfoBuilder.AddInfoLine(text, "OperationTime       : {0}", OperationTime);
            // Only hours and minutes carry meaning; zero means the whole day, 00:00 to 23:59.
            InfoBuilder.AddInfoLine(text, "MaximumUsageDuration: {0}", MaximumUsageDuration);
            // A hex form is added only when a number exists; with 42 the line reads "42 (0x2A)",
            // while null gives a blank value.
            InfoBuilder.AddInfoLine(text, (LockerNumber == null) ? "LockerNumber        : {0}" : "LockerNumber        : {0} (0x{0:X})", LockerNumber);

            return text;
        }

        #endregion
        
    }
}

/*
 * Holds the settings of one block: segment search string and offset, administration area and
 * actuator indexes, validation end hour, mode and durations, door groups, and a traceback full
 * threshold. Both constructors first set defaults through the validating setters. The data
 * constructor then parses the elements, and each known tag overwrites its property; where a try
 * block guards the step, a malformed or out-of-range value is logged and the earlier value is
 * kept. Reading BinaryData clears the element list and rebuilds it from the properties in a fixed
 * order before BlockBase serializes it, so elements with unhandled tags are not written back.
 * DataHash hashes a text built from property values, so it needs no serialization first.
 */
using System;

using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.SmartCom.Control;

using GarlenorDiag = Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.Kabafile
{
    internal class BlockExosVNet : BlockBase
    {
        /// <summary>
        /// Holds 1 to 7 bytes and is written with a leading count byte.
        /// </summary>
        private byte[] _SegmentSearchString;
        private UInt16 _SegmentOffset;
        private byte _AdministrationAreaIndex;
        private UInt16 _ActuatorIndex;
        /// <summary>
        /// -1 means there is no end hour, and then no end-hour element is written.
        /// </summary>
        private int _ValidationEndHour = -1;
        private ValidationDurationCollection _ValidationDurations;
        private Definitions.enumEXOS_VALIDATION_MODE _ValidationMode;
        private byte _ActuatorValidationDurationIndex;
        private DoorGroupCollection _DoorGroups;
        private bool _TracebackEnabled;
        /// <summary>
        /// 0 turns the full event off, as TracebackFullEventEnabled shows.
        /// </summary>
        private byte _TracebackFullThresholdPercent;

        #region properties

        internal byte[] SegmentSearchString
        {
            get { return _SegmentSearchString; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("value can not be null", "SegmentSearchString");
                }
                if (value.Length < 1 || value.Length > 7)
                {
                    throw new ArgumentException("Search string length must be between 1 and 7", "SegmentSearchString");
                }
                _SegmentSearchString = value; 
            }
        }
        internal UInt16 SegmentOffset
        {
            get { return _SegmentOffset; }
            set
            {
                _SegmentOffset = value;
            }
        }
        internal byte AdministrationAreaIndex
        {
            get { return _AdministrationAreaIndex; }
            set
            {
                _AdministrationAreaIndex = value;
            }
        }
        internal UInt16 ActuatorIndex
        {
            get { return _ActuatorIndex; }
            set
            {
                // Accepts 512 to 4511 inclusive.
                if (value > 4511 || value < 512)
                {
                    throw new ArgumentException("Only values between 512 and 4511 are allowed", "ActuatorIndex");
                }
                _ActuatorIndex = value; 
            }
        }
        internal int ValidationEndHour
        {
            get { return _ValidationEndHour; }
            set
            {
                // Only the upper bound is checked, so -1 passes; -1 is the no-end-hour marker.
                if (value > 23)
                {
                    throw new ArgumentException("Only values between 0 and 23 are allowed", "ValidationEndHour");
                }
                _ValidationEndHour = value;
            }
        }
        internal bool HasValidationEndHour
        {
            get { return _ValidationEndHour != -1; }
        }
        internal ValidationDurationCollection ValidationDurations
        {
            get { return _ValidationDurations; }
            set
            {
                // The limit of 5 applies only when a whole collection is assigned; parsing adds
                // entries straight into the current collection.
                if (value != null && value.Count > 5)
                {
                    throw new ArgumentException("To many validation durations", "ValidationDurations");
                }
                _ValidationDurations = value; 
            }
        }
        internal Definitions.enumEXOS_VALIDATION_MODE ValidationMode
        {
            get { return _ValidationMode; }
            set
            {
                _ValidationMode = value;
            }
        }
        internal byte ActuatorValidationDurationIndex
        {
            get { return _ActuatorValidationDurationIndex; }
            set
            {
                // Accepts 0 to 7.
                if (value > 7)
                {
                    throw new ArgumentException("Index must be less than 8", "ActuatorValidationDurationIndex");
                }
                _ActuatorValidationDurationIndex = value;
            }
        }
        internal DoorGroupCollection DoorGroups
        {
            get { return _DoorGroups; }
            set
            {
                // The limit of 512 applies only when a whole collection is assigned; parsing adds
                // groups straight into the current collection.
                if (value.Count > 512)
                {
                    throw new ArgumentException("To many DoorGroups used", "DoorGroups");
                }
                _DoorGroups = value; 
            }
        }
        internal bool TracebackEnabled
        {
            get { return _TracebackEnabled; }
            // Neither parsed nor written by CreateBlockList; it only feeds DataHash.
            set { _TracebackEnabled = value; }
        }
        internal byte TracebackFullThresholdPercent
        {
            get { return _TracebackFullThresholdPercent; }
            set { _TracebackFullThresholdPercent = value; }
        }
        internal bool TracebackFullEventEnabled
        {
            get { return _TracebackFullThresholdPercent != 0; }
        }

        #endregion properties
        #region Methods
        /// <summary>
        /// Sets defaults only; nothing is parsed.
        /// </summary>
        internal BlockExosVNet()
            : base((ushort)Tags.TAGG_EXOS)
        {
            InitData();
        }

        public BlockExosVNet(byte[] data)
            : base((ushort)Tags.TAGG_EXOS, data)
        {
            // Defaults are set first so that tags missing from the data keep them.
            InitData();
            StreamToProperties();
        }

        /// <summary>
        /// Init all data with default values in case some data should not be in file.
        /// Values will be overwritten if there are data in file.
        /// </summary>
        private void InitData()
        {
            // Each assignment goes through its property, so the same checks run as for later
            // changes. ActuatorIndex has to start at 512 because the setter rejects 0.
            SegmentSearchString = new byte[] { 0x06, 0x00 };
            SegmentOffset = 0x00;
            AdministrationAreaIndex = 0x00;
            ActuatorIndex = 512;
            ValidationEndHour = -1;
            ValidationDurations = new ValidationDurationCollection();
            ActuatorValidationDurationIndex = 0x00;
            DoorGroups = new DoorGroupCollection();
            TracebackEnabled = true;
            TracebackFullThresholdPercent = 0;
        }

        public override string ToString()
        {
            // This text appears in the FileException messages raised while parsing.
            return "BlockExosVNet";
        }

        protected override void StreamToProperties()
        {
            base.StreamToProperties();
            // btemp and temp are reused by every case, and GetVal replaces btemp with a new array
            // each time.
            byte[] btemp = new byte[1];
            UInt16 temp = 0;

            foreach (BlockElement e in _BlockElementList)
            {
                switch (e.Tag)
                {
                    case (ushort)Tags.TAGG_EXOS_SEARCH_STRING:
                        e.GetVal(ref btemp);
                        try
                        {
                            // The first payload byte is the count. The copy throws when the count
                            // is larger than the bytes present, and a count of 0 fails the setter;
                            // in both cases the earlier value stays.
                            byte[] tmpSS = new byte[btemp[0]];
                            Array.Copy(btemp, 1, tmpSS, 0, tmpSS.Length);
                            SegmentSearchString = tmpSS;
                        }
                        catch (Exception ex)
                        {
                            if (GarlenorDiag::Logger.IsOn) { GarlenorDiag::Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), GarlenorDiag::LogLevel.MassiveError, "Error in FT_EXOS_SEARCH_STRING: " + ex.Message); }
                        }
                        break;
                    case (ushort)Tags.TAGG_EXOS_SEGMENT_OFFSET:
                        e.GetVal(ref temp);
                        try
                        {
                            SegmentOffset = temp;
                        }
                        catch (Exception ex)
                        {
                            if (GarlenorDiag::Logger.IsOn) { GarlenorDiag::Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), GarlenorDiag::LogLevel.MassiveError, "Error in FT_EXOS_SEGMENT_OFFSET: " + ex.Message); }
                        }
                        break;
                    case (ushort)Tags.TAGG_EXOS_ADMIN_AREA_INDEX:
                        e.GetVal(ref temp);
                        try
                        {
                            // The cast keeps only the low byte, so 0x0105 becomes 5.
                            AdministrationAreaIndex = (byte)temp;
                        }
                        catch (Exception ex)
                        {
                            if (GarlenorDiag::Logger.IsOn) { GarlenorDiag::Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), GarlenorDiag::LogLevel.MassiveError, "Error in FT_EXOS_ADMIN_AREA_INDEX: " + ex.Message); }
                        }
                        break;
                    case (ushort)Tags.TAGG_EXOS_ACTUATOR_INDEX:
                        e.GetVal(ref temp);
                        try
                        {
                            ActuatorIndex = temp;
                        }
                        catch (Exception ex)
                        {
                            if (GarlenorDiag::Logger.IsOn) { GarlenorDiag::Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), GarlenorDiag::LogLevel.MassiveError, "Error in FT_EXOS_ACTUATOR_INDEX: " + ex.Message); }
                        }
                        break;
                    case (ushort)Tags.TAGG_EXOS_VALID_END_HOUR:
                        e.GetVal(ref temp);
                        try
                        {
                            ValidationEndHour = temp;
                        }
                        catch (Exception ex)
                        {
                            if (GarlenorDiag::Logger.IsOn) { GarlenorDiag::Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), GarlenorDiag::LogLevel.MassiveError, "Error in FT_EXOS_VALID_END_HOUR: " + ex.Message); }
                            // An out-of-range hour ends up as -1, so no end hour is kept.
                            ValidationEndHour = -1;
                        }
                        break;
                    case (ushort)Tags.TAGG_EXOS_VALID_DURATION:
                        e.GetVal(ref btemp);
                        try
                        {
                            int i = 0;
                            // Each record is 4 bytes: an index byte, one pad byte, then the hours
                            // as a ushort. One element can hold several records.
                            while (i < btemp.Length)
                            {
                                byte index = SystemLib.ArrayToByte(btemp, ref i);
                                i++; //Skip 1 byte
                                TimeSpan duration = new TimeSpan(SystemLib.ArrayToUShort(btemp, ref i), 0, 0);
                                _ValidationDurations.Add(new ValidationDuration(index, duration));
                            }
                        }
                        catch (Exception ex)
                        {
                            if (GarlenorDiag::Logger.IsOn) { GarlenorDiag::Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), GarlenorDiag::LogLevel.MassiveError, "Error in FT_EXOS_VALID_DURATION: " + ex.Message); }
                            // On failure all durations are dropped, including those read from
                            // earlier elements with this tag.
                            ValidationDurations = new ValidationDurationCollection();
                        }
                        break;
                    case (ushort)Tags.TAGG_EXOS_VALIDATION_MODE:
                        e.GetVal(ref temp);
                        // The mode is cast without a range check and outside any try block.
                        _ValidationMode = (Definitions.enumEXOS_VALIDATION_MODE)temp;
                        break;
                    case (ushort)Tags.TAGG_EXOS_VALID_DUR_INDEX:
                        e.GetVal(ref temp);
                        try
                        {
                            ActuatorValidationDurationIndex = (byte)temp;
                        }
                        catch (Exception ex)
                        {
                            if (GarlenorDiag::Logger.IsOn) { GarlenorDiag::Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), GarlenorDiag::LogLevel.MassiveError, "Error in FT_EXOS_VALID_DUR_INDEX: " + ex.Message); }
                        }
                        break;
                    case (ushort)Tags.TAGG_EXOS_DOOR_GROUPS:
                        e.GetVal(ref btemp);
                        try
                        {
                            int i = 0;
                            // Each record is 4 bytes: a ushort door group index, a time profile
                            // byte, and one pad byte. A short last record throws, and the catch
                            // then empties the collection.
                            while (i < btemp.Length)
                            {
                                UInt16 index = SystemLib.ArrayToUShort(btemp, ref i);
                                int timeProfile = SystemLib.ArrayToByte(btemp, ref i);
                                i++; //Skip 1 byte
                                _DoorGroups.Add(new DoorGroup(index, timeProfile));
                            }
                        }
                        catch (Exception ex)
                        {
                            if (GarlenorDiag::Logger.IsOn) { GarlenorDiag::Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), GarlenorDiag::LogLevel.MassiveError, "Error in FT_EXOS_DOOR_GROUPS: " + ex.Message); }
                            DoorGroups = new DoorGroupCollection();
                        }
                        break;
                    case (ushort)Tags.TAGG_EXOS_TRCB_FULL_VAL:
                        e.GetVal(ref temp);
                        try
                        {
                            // Only the low byte is kept, and 0 turns the full event off.
                            TracebackFullThresholdPercent = (byte)temp;
                        }
                        catch (Exception ex)
                        {
                            if (GarlenorDiag::Logger.IsOn) { GarlenorDiag::Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), GarlenorDiag::LogLevel.MassiveError, "Error in FT_EXOS_TRCB_FULL_VAL: " + ex.Message); }
                        }
                        break;
                }
            }
        }

        private void CreateBlockList()
        {
            // Clearing drops every element, including ones parsed from data with unhandled tags,
            // so the output holds only what is added below.
            _BlockElementList.Clear();

            // A count byte plus the string, padded to even length. Example: the default {0x06,
            // 0x00} gives [2, 0x06, 0x00, 0], which is 4 bytes, so BlockElement adds no further
            // padding.
            byte[] ss = new byte[_SegmentSearchString.Length + 1 + (_SegmentSearchString.Length + 1) % 2];
            ss[0] = (byte)_SegmentSearchString.Length;
            Array.Copy(_SegmentSearchString, 0, ss, 1, _SegmentSearchString.Length);
            _BlockElementList.Add(new BlockElement((ushort)Tags.TAGG_EXOS_SEARCH_STRING, ss));
            _BlockElementList.Add(new BlockElement((ushort)Tags.TAGG_EXOS_SEGMENT_OFFSET, _SegmentOffset));
            // Written as a full 16-bit word even though the index is a byte.
            _BlockElementList.Add(new BlockElement((ushort)Tags.TAGG_EXOS_ADMIN_AREA_INDEX, (ushort)_AdministrationAreaIndex));
            _BlockElementList.Add(new BlockElement((ushort)Tags.TAGG_EXOS_ACTUATOR_INDEX, _ActuatorIndex));
            if (HasValidationEndHour)
            {
                _BlockElementList.Add(new BlockElement((ushort)Tags.TAGG_EXOS_VALID_END_HOUR, (ushort)_ValidationEndHour));
            }
            _BlockElementList.Add(new BlockElement((ushort)Tags.TAGG_EXOS_VALIDATION_MODE, (ushort)_ValidationMode));
            // Sorted in place before writing. Each duration becomes its own element with the same
            // tag, and Add keeps them all.
            ValidationDurations.Sort();
            foreach (ValidationDuration item in ValidationDurations)
            {
                byte[] temp = new byte[4];
                int i = 0;
                SystemLib.ByteToArray(temp, ref i, item.Index);
                SystemLib.ByteToArray(temp, ref i, 0x00);
                // TotalHours is cut to whole hours, so 36.5 hours is written as 36.
                SystemLib.UShortToArray(temp, ref i, (ushort)item.Duration.TotalHours);

                _BlockElementList.Add(new BlockElement((ushort)Tags.TAGG_EXOS_VALID_DURATION, temp)); 
            }
            _BlockElementList.Add(new BlockElement((ushort)Tags.TAGG_EXOS_VALID_DUR_INDEX, (ushort)_ActuatorValidationDurationIndex));
            if (_DoorGroups.Count > 0)
            {
                // All groups go into one element, 4 bytes per group. Example: 3 groups give a
                // 12-byte payload.
                _DoorGroups.Sort();
                byte[] tmpDG = new byte[_DoorGroups.Count * 4];
                int i = 0;
                foreach (DoorGroup item in _DoorGroups)
                {
                    SystemLib.UShortToArray(tmpDG, ref i, item.Index);
                    // A group without a time profile writes 0 in that byte.
                    if (item.TimeProfile != null)
                    {
                        SystemLib.ByteToArray(tmpDG, ref i, item.TimeProfile.Index);
                    }
                    else
                    {
                        SystemLib.ByteToArray(tmpDG, ref i, 0x00);
                    }
                    SystemLib.ByteToArray(tmpDG, ref i, 0x00);
                }
                _BlockElementList.Add(new BlockElement((ushort)Tags.TAGG_EXOS_DOOR_GROUPS, tmpDG));
            }
            else
            {
                // With no groups an empty element is still written, so this tag is always present.
                _BlockElementList.AddUnique(new BlockElement((ushort)Tags.TAGG_EXOS_DOOR_GROUPS));
            }
            // The threshold byte is written in either case, and 0 marks the full event as off.
            if (!TracebackFullEventEnabled)
            {
                _BlockElementList.Add(new BlockElement((ushort)Tags.TAGG_EXOS_TRCB_FULL_VAL, (ushort)0));
            }
            else
            {
                _BlockElementList.Add(new BlockElement((ushort)Tags.TAGG_EXOS_TRCB_FULL_VAL, (ushort)_TracebackFullThresholdPercent));
            }
        }

        public override byte[] BinaryData
        {
            get
            {
                // Rebuilt on every read, so the output always follows the current properties.
                CreateBlockList();

                return base.BinaryData;
            }
        }

        internal override string DataHash
        {
            get
            {
                string tmpHash;

                // The parts are joined in a fixed order. X4 pads numbers to four hex digits, so
                // ActuatorIndex 512 gives "0200", and booleans add "True" or "False". Changing the
                // order or a format changes every hash.
                tmpHash = ActuatorIndex.ToString("X4");
                tmpHash += ActuatorValidationDurationIndex.ToString("X4");
                tmpHash += AdministrationAreaIndex.ToString("X4");
                foreach (DoorGroup item in DoorGroups)
                {
                    tmpHash += item.ToString();
                }

                tmpHash += HasValidationEndHour.ToString();
                tmpHash += SegmentOffset.ToString("X2");
                foreach (byte bItem in SegmentSearchString)
                {
                    tmpHash += bItem.ToString("X2");
                }

                tmpHash += TracebackEnabled.ToString();
                tmpHash += TracebackFullEventEnabled.ToString();
                tmpHash += TracebackFullThresholdPercent.ToString("X2");

                // ValidationEndHour is added again, in decimal, so -1 appears as "-1";
                // ValidationMode adds its enum name.
                tmpHash += ValidationEndHour.ToString();
                tmpHash += ValidationMode.ToString();
                foreach (ValidationDuration item in ValidationDurations)
                {
                    tmpHash += item.ToString();
                }

                // Hashes the text through CreateHash(string), which narrows each char to one byte.
                return CreateHash(tmpHash);
            }
        }

        #endregion Methods
    }
}

/*
 * Holds a time configuration (special days, holidays, a time function with its windows, numbered
 * time profiles, a daylight-saving rule and a time-zone index) and converts it to and from a
 * tagged binary block. Parsing runs through the data constructor. The base class fills
 * _BlockElementList, then StreamToProperties sends each element by tag to a helper that walks its
 * nested start-tag, length, value, end-tag records. BinaryData runs the other way: it rebuilds
 * nested lists from the collections, keeps the time-zone index and daylight-saving rule as flat
 * elements, and wraps everything between two copies of the block tag. Merge fills any part this
 * block lacks from another block.
 */
#region		Imports

using System;
using System.Collections;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.SmartCom.Control;
#endregion

namespace Symelor.Garlenor.Kabafile {
    internal class BlockActTimeData :BlockBase {

        /// <summary>
        /// Time-zone indexes 0 to 399 count as set; this value means no index. InitBlockLists
        /// starts the field at this value, and Merge takes the other block's index whenever the
        /// field is at or above it.
        /// </summary>
        public const ushort InvalidTimeIndexValue = 400;

        private int _Version;
        /// <summary>
        /// Recreated at the start of every BinaryData call, so lists from an earlier serialization
        /// never carry over.
        /// </summary>
        private BlockElementListCollection _BlockListCollection;
        private ushort _TimeZoneIndex;
        /// <summary>
        /// Null means no rule; BinaryData then removes the rule element from _BlockElementList.
        /// </summary>
        private DaylightSavingTimeRule _DSTRRule;
        private SpecialDayCollection _SpecialDayList;
        private HolidayCollection _HolidayList;
        private TimeFunction _TimeFunction;
        private TimeProfileCollection _TimeProfileList;


        # region public
        private DaylightSavingTimeRule DSTRRule { get { return _DSTRRule; } set { _DSTRRule = value; } }
        public ushort TimeZoneIndex {
            get { return _TimeZoneIndex; }
            set { 
                // A value below 400 is stored and its element is written into _BlockElementList at
                // once; for example, 12 gives an index element holding 12. A value of 400 or more
                // only removes that element and leaves the field unchanged.
                if (value < InvalidTimeIndexValue) {
                    _TimeZoneIndex = value;
                    BlockElement blockElem = new BlockElement((ushort)GarlenorTimeControl.Tags.GarlenorTimeZoneIndex, _TimeZoneIndex);
                    _BlockElementList.AddUnique(blockElem);
                }
                else {
                    _BlockElementList.Remove((ushort)GarlenorTimeControl.Tags.GarlenorTimeZoneIndex);
                }
            }
        }


        #endregion

        internal int Version {
            get { return _Version; }
            set { _Version = value; }
        }

        /// <summary>
        /// The result is the block tag (2 bytes), the length in 16-bit words (2 bytes), the nested
        /// lists, the flat elements, then the block tag again. Each call sorts the special-day and
        /// holiday collections in place and stores a hash of the result in _DataHash, so DataHash
        /// reflects the most recent serialization.
        /// </summary>
        public override byte[] BinaryData {
            get {
                _BlockListCollection = new BlockElementListCollection();

                // Special day
                BlockElementList specialDayList = new BlockElementList((ushort)GarlenorTimeControl.Tags.GarlenorSpecialDayBlock);
                // A null or empty collection produces no special-day list at all, not an empty
                // one.
                if ((_SpecialDayList != null) && (_SpecialDayList.Count > 0)) {
                    _SpecialDayList.Sort();

                    // Iterate through the list
                    foreach (SpecialDay day in _SpecialDayList) {
                        int setIndex = 0;

                        // Each special day is 4 bytes: day, month, then the year as a 16-bit
                        // value.
                        byte[] specialDayArr = new byte[4];

                        SystemLib.ByteToArray(specialDayArr, ref setIndex, Convert.ToByte(day.Date.Day));
                        SystemLib.ByteToArray(specialDayArr, ref setIndex, Convert.ToByte(day.Date.Month));
                        SystemLib.UShortToArray(specialDayArr, ref setIndex, Convert.ToUInt16(day.Date.Year));

                        specialDayList.Add(new BlockElement((ushort)GarlenorTimeControl.Tags.GarlenorSelectedSpecialDay, specialDayArr));
                    }

                    _BlockListCollection.AddUnique(specialDayList);
                }

                // Holidays
                BlockElementList holidayList = new BlockElementList((ushort)GarlenorTimeControl.Tags.GarlenorHolidayBlock);
                if ((_HolidayList != null) && (_HolidayList.Count > 0)) {
                    _HolidayList.Sort();

                    // Iterate throug the list
                    foreach (Holiday holiday in _HolidayList) {
                        int setIndex = 0;

                        // Each holiday is 8 bytes: start day, start month and 16-bit start year,
                        // then the same three fields for the end date.
                        byte[] holidayArr = new byte[8];

                        SystemLib.ByteToArray(holidayArr, ref setIndex, Convert.ToByte(holiday.Start.Day));
                        SystemLib.ByteToArray(holidayArr, ref setIndex, Convert.ToByte(holiday.Start.Month));
                        SystemLib.UShortToArray(holidayArr, ref setIndex, Convert.ToUInt16(holiday.Start.Year));

                        SystemLib.ByteToArray(holidayArr, ref setIndex, Convert.ToByte(holiday.End.Day));
                        SystemLib.ByteToArray(holidayArr, ref setIndex, Convert.ToByte(holiday.End.Month));
                        SystemLib.UShortToArray(holidayArr, ref setIndex, Convert.ToUInt16(holiday.End.Year));

                        holidayList.Add(new BlockElement((ushort)GarlenorTimeControl.Tags.GarlenorHoliday, holidayArr));
                    }

                    _BlockListCollection.AddUnique(holidayList);
                }

                // A null time function writes no TimePro list. Otherwise the function code is
                // always written, and the recreation time only when it has a value.
                if (_TimeFunction != null) {
                    BlockElementList TProList = new BlockElementList((ushort)GarlenorTimeControl.Tags.GarlenorTimeProBlock);

                    TProList.AddUnique(new BlockElement((ushort)GarlenorTimeControl.Tags.GarlenorTimeFunction, Convert.ToUInt16(_TimeFunction.Function)));
                    if (_TimeFunction.TimeProRecreationTime != null) {
                        TProList.AddUnique(new BlockElement((ushort)GarlenorTimeControl.Tags.GarlenorTimeProRecreationTime, (ushort)_TimeFunction.TimeProRecreationTime.Value));
                    }

                    // Timewindow list
                    if (_TimeFunction.TimeWindowList != null) {
                        // Null windows are skipped; each other window contributes its own
                        // BinaryData bytes under the window tag.
                        foreach (TimeWindow timeWindow in _TimeFunction.TimeWindowList) {
                            if (timeWindow != null) {
                                TProList.Add(new BlockElement((ushort)GarlenorTimeControl.Tags.GarlenorTimeWindow, timeWindow.BinaryData));
                            }
                        }
                    }

                    _BlockListCollection.Add(TProList);
                }

                if (_TimeProfileList != null && _TimeProfileList.Count > 0) {

                    // Each profile becomes its own profile block: its index as a 16-bit value
                    // followed by its windows. StreamToTimeFZ reads these back one profile per
                    // block.
                    foreach (TimeProfile profile in _TimeProfileList) {
                        BlockElementList TPList = new BlockElementList((ushort)GarlenorTimeControl.Tags.GarlenorTimeProfileBlock);

                        // Index of the TimeFrame entity
                        TPList.AddUnique(new BlockElement((ushort)GarlenorTimeControl.Tags.GarlenorTimeWindowFrameIndex, (ushort)profile.Index));

                        // Timewindow list
                        foreach (TimeWindow timeWindow in profile.TimeWindowList) 
                            if (timeWindow != null) {
                                TPList.Add(new BlockElement((ushort)GarlenorTimeControl.Tags.GarlenorTimeWindow, timeWindow.BinaryData));
                            }
                        // if not empty, add
                        if (TPList.Count > 0)
                            _BlockListCollection.Add(TPList);
                    }
                }

                // Daylight Saving Time
                if (_DSTRRule != null && _DSTRRule.Start != null && _DSTRRule.End != null) {
                    // The rule is written only when the rule and both its dates exist. The 10
                    // bytes are flags, then month, week, day of week and hour for the start, the
                    // same four for the end, and a last byte left zero that StreamToProperties
                    // skips as reserved.
                    byte[] dstrrByte = new byte[10];

                    int setIndex = 0;

                    SystemLib.ByteToArray(dstrrByte, ref setIndex, _DSTRRule.FlagsInternal);

                    // Start of DST
                    SystemLib.ByteToArray(dstrrByte, ref setIndex, _DSTRRule.Start.Month);
                    SystemLib.ByteToArray(dstrrByte, ref setIndex, _DSTRRule.Start.Week);
                    SystemLib.ByteToArray(dstrrByte, ref setIndex, Convert.ToByte(_DSTRRule.Start.Day));
                    SystemLib.ByteToArray(dstrrByte, ref setIndex, _DSTRRule.Start.Hour);

                    // End of DST
                    SystemLib.ByteToArray(dstrrByte, ref setIndex, _DSTRRule.End.Month);
                    SystemLib.ByteToArray(dstrrByte, ref setIndex, _DSTRRule.End.Week);
                    SystemLib.ByteToArray(dstrrByte, ref setIndex, Convert.ToByte(_DSTRRule.End.Day));
                    SystemLib.ByteToArray(dstrrByte, ref setIndex, _DSTRRule.End.Hour);

                    BlockElement dstrs = new BlockElement((ushort)GarlenorTimeControl.Tags.GarlenorTimeZoneRule, dstrrByte);
                    _BlockElementList.AddUnique(dstrs);
                }
                else {
                    _BlockElementList.Remove((ushort)GarlenorTimeControl.Tags.GarlenorTimeZoneRule);
                }

                // Byte count of the nested lists plus every flat element, used both for the header
                // length and for sizing the buffer.
                int blockElementLength = 0;
                blockElementLength = _BlockListCollection.BinaryDataLength;
                foreach (BlockElement blockElement in _BlockElementList) {
                    blockElementLength += blockElement.Length;
                }

                // The header length is in 16-bit words, rounded up: 13 bytes of elements give 6 +
                // 1 = 7 words.
                int blockLength = blockElementLength / 2 + blockElementLength % 2;

                // Create byte array
                byte[] data = new byte[blockElementLength + 3 * 2];
                // data holds the elements plus six bytes for start tag, length and end tag;
                // dataIndex advances through it with each write.
                int dataIndex = 0;

                // Block Start Tag
                SystemLib.UShortToArray(data, ref dataIndex, _BlockElementList.Tag);
                // Block length
                SystemLib.UShortToArray(data, ref dataIndex, (ushort)(blockLength));

                // Block lists
                byte[] tempData = _BlockListCollection.GetBinaryData(false);
                // Nested list data is copied only when it is longer than six bytes.
                if (tempData != null && tempData.Length > 3 * 2) {
                    SystemLib.ArrayToArray(data, ref dataIndex, tempData);
                }

                foreach (BlockElement blockElement in _BlockElementList) {
                    SystemLib.ArrayToArray(data, ref dataIndex, blockElement.Data);
                }

                // Block End Tag
                SystemLib.UShortToArray(data, ref dataIndex, _BlockElementList.Tag);


                // The hash covers the whole block, header and end tag included.
                _DataHash = CreateHash(data);

                return data;

            }
        }

        public SpecialDayCollection SpecialDayList { set { _SpecialDayList = value; } get { return _SpecialDayList; } }
        public TimeFunction TimePro { set { _TimeFunction = value; } get { return _TimeFunction; } }
        public HolidayCollection HolidayList { set { _HolidayList = value; } get { return _HolidayList; } }
        public TimeProfileCollection TimeProfileList { set { _TimeProfileList = value; } get { return _TimeProfileList; } }
        public DaylightSavingTimeRule DaylightSavingTime { set { DSTRRule = value; } get { return DSTRRule; } }


        internal override string DataHash { get { return _DataHash; } }

        /// <summary>
        /// Creates an empty block: empty collections, no time function, no rule, and time-zone
        /// index 400.
        /// </summary>
        public BlockActTimeData( int version )
            : base( (ushort)ActTimeControl.Tags.ActTimeBlock ) {
            Version = version;
            InitBlockLists();
        }

        /// <summary>
        /// InitBlockLists must run before StreamToProperties, because the parsers add to the
        /// collections it creates.
        /// </summary>
        public BlockActTimeData( int version, byte[] data ) :
            base((ushort)ActTimeControl.Tags.ActTimeBlock, data) {
            Version = version;
            InitBlockLists();
            StreamToProperties();
        }

        private void InitBlockLists() {

            _BlockListCollection = new BlockElementListCollection();
            _TimeZoneIndex = InvalidTimeIndexValue;
            _SpecialDayList = new SpecialDayCollection();
            _HolidayList = new HolidayCollection();
            _TimeProfileList = new TimeProfileCollection();
            DSTRRule = null;
        }

        /// <summary>
        /// Handles each flat element after the base class has split the data. An exception outside
        /// the time-profile case is logged and ends the loop, so later elements are not read while
        /// results parsed so far remain.
        /// </summary>
        protected override void StreamToProperties() {
            base.StreamToProperties();

            byte[] TempByte = null;
            ushort TempUInt16 = 0;


            try {
                foreach (BlockElement BE in _BlockElementList) {
                    switch (BE.Tag) {
                        // Reads the same 10-byte layout BinaryData writes; the start and end day
                        // bytes are cast to DayOfWeek.
                        case (ushort)GarlenorTimeControl.Tags.GarlenorTimeZoneRule:
                            BE.GetVal(ref TempByte);
                            int Index = 0;
                            byte Flags = SystemLib.ArrayToByte(TempByte, ref Index);
                            byte StartMonth = SystemLib.ArrayToByte(TempByte, ref Index);
                            byte StartWeek = SystemLib.ArrayToByte(TempByte, ref Index);
                            byte Start = SystemLib.ArrayToByte(TempByte, ref Index);
                            byte StartHour = SystemLib.ArrayToByte(TempByte, ref Index);
                            byte EndMonth = SystemLib.ArrayToByte(TempByte, ref Index);
                            byte EndWeek = SystemLib.ArrayToByte(TempByte, ref Index);
                            byte End = SystemLib.ArrayToByte(TempByte, ref Index);
                            byte EndHour = SystemLib.ArrayToByte(TempByte, ref Index);
                            // Reserved
                            SystemLib.ArrayToByte(TempByte, ref Index);
                            DSTRRule = new DaylightSavingTimeRule(Flags, new DaylightSavingTimeDate(StartMonth, StartWeek, (System.DayOfWeek)Start, StartHour), new DaylightSavingTimeDate(EndMonth, EndWeek, (System.DayOfWeek)End, EndHour));
                            break;

                        // Assigned to the field directly, without the setter, so even a value of
                        // 400 or more is kept.
                        case (ushort)GarlenorTimeControl.Tags.GarlenorTimeZoneIndex:
                            BE.GetVal(ref TempUInt16);
                            _TimeZoneIndex = TempUInt16;
                            break;
                        case (ushort)GarlenorTimeControl.Tags.GarlenorSpecialDayBlock:
                            BE.GetVal(ref TempByte);
                            StreamToSpecialDays(TempByte);
                            break;

                        case (ushort)GarlenorTimeControl.Tags.GarlenorHolidayBlock:
                            BE.GetVal(ref TempByte);
                            StreamToHolidays(TempByte);
                            break;

                        // Each profile block gets a fresh profile and window list. If parsing
                        // throws, all profiles read so far are cleared, not only this one, and the
                        // loop moves on to the next element.
                        case (ushort)GarlenorTimeControl.Tags.GarlenorTimeProfileBlock:
                            TimeProfile TargetObj;
                            try {
                                TargetObj = new TimeProfile();
                                TargetObj.TimeWindowList = new TimeWindowCollection();
                                BE.GetVal(ref TempByte);
                                StreamToTimeFZ(TempByte, TargetObj, _TimeProfileList, BE.Tag);
                            }
                            catch (Exception ex) {
                                SystemDebugLog.WriteLine("Error while handling TimeProfile: " + ex.Message);
                                _TimeProfileList.Clear();
                            }
                            break;

                        case (ushort)GarlenorTimeControl.Tags.GarlenorTimeProBlock:
                            BE.GetVal(ref TempByte);
                            StreamToTimeFunction(TempByte);
                            break;

                        // Unknown tags are logged in hex and otherwise ignored.
                        default:
                            SystemDebugLog.WriteLine(">>> Unknown Tag: " + BE.Tag.ToString("X"));
                            break;
                    }
                }
            }
            catch (Exception ex) {
                SystemDebugLog.WriteLine("### Exception: " + ex.Message + ex.Source + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Parses one profile block as a run of records: start tag, length in 16-bit words, value,
        /// then the start tag repeated as end tag. The profile is added to table only after the
        /// whole block has parsed. A mismatched end tag throws FileException, which the caller
        /// catches.
        /// </summary>
        private void StreamToTimeFZ(byte[] data, TimeProfile targetObj, TimeProfileCollection table, ushort tag) {
            int index = 0;
            while (index < data.Length) {
                ushort startTag = SystemLib.ArrayToUShort(data, ref index);
                ushort length = SystemLib.ArrayToUShort(data, ref index);
                switch (startTag) {
                    case (ushort)GarlenorTimeControl.Tags.GarlenorTimeWindowFrameIndex:
                        // The index is read as 16 bits and truncated to a byte.
                        targetObj.IndexInternal = (byte)SystemLib.ArrayToUShort(data, ref index);
                        break;
                    case (ushort)GarlenorTimeControl.Tags.GarlenorTimeWindow:
                        // A window is 8 bytes: start hour, start minute, day flags, end hour, end
                        // minute, unlock time, closure time and a reserved byte.
                        byte startHour = SystemLib.ArrayToByte(data, ref index);
                        byte startMinute = SystemLib.ArrayToByte(data, ref index);
                        Days days = (Days)SystemLib.ArrayToByte(data, ref index);
                        byte endHour = SystemLib.ArrayToByte(data, ref index);
                        byte endMinute = SystemLib.ArrayToByte(data, ref index);
                        byte unlockTime = SystemLib.ArrayToByte(data, ref index);
                        byte closureTime = SystemLib.ArrayToByte(data, ref index);
                        // Reserved
                        SystemLib.ArrayToByte(data, ref index);
                        // Windows failing these checks are dropped without a log entry; for
                        // example, an end hour of 24 or a closure time of 60 is rejected. Start
                        // hour and start minute are not checked.
                        if (endHour < 24 && unlockTime < 24 && closureTime < 60 && endMinute < 60) {
                            targetObj.TimeWindowList.Add(new TimeWindow(startHour, startMinute, days, endHour, endMinute, unlockTime, closureTime));
                        }
                        break;
                    default:
                        // Unknown records are skipped by their length, which counts 16-bit words:
                        // a length of 3 skips 6 bytes.
                        index += length * 2;
                        break;
                }
                ushort endTag = SystemLib.ArrayToUShort(data, ref index);
                if (endTag != startTag) {
                    throw new FileException("Start and Endtag do not match: 0x" + startTag.ToString("X2") + " / 0x" + endTag.ToString("X2") + ", " + ToString(), startTag, endTag);
                }
            }
            table.Add(targetObj);
        }

        /// <summary>
        /// Parses the time-function block with the same record format. It always replaces
        /// _TimeFunction, so only the last such block in the data is kept. Windows are added here
        /// without the range checks StreamToTimeFZ applies.
        /// </summary>
        private void StreamToTimeFunction(byte[] data) {
            int index = 0;
            _TimeFunction = new TimeFunction();

            while (index < data.Length) {
                ushort startTag = SystemLib.ArrayToUShort(data, ref index);
                ushort length = SystemLib.ArrayToUShort(data, ref index);
                switch (startTag) {
                    case (ushort)GarlenorTimeControl.Tags.GarlenorTimeFunction:
                        _TimeFunction.Function = (TimeFunction.TimeProFunction)SystemLib.ArrayToUShort(data, ref index);
                        break;
                    case (ushort)GarlenorTimeControl.Tags.GarlenorTimeProRecreationTime:
                        // The recreation time is read as 16 bits and truncated to a byte.
                        _TimeFunction.TimeProRecreationTime = (byte)SystemLib.ArrayToUShort(data, ref index);
                        break;
                    case (ushort)GarlenorTimeControl.Tags.GarlenorTimeWindow:
                        byte startHour = SystemLib.ArrayToByte(data, ref index);
                        byte startMinute = SystemLib.ArrayToByte(data, ref index);
                        Days days = (Days)SystemLib.ArrayToByte(data, ref index);
                        byte endHour = SystemLib.ArrayToByte(data, ref index);
                        byte endMinute = SystemLib.ArrayToByte(data, ref index);
                        byte unlockTime = SystemLib.ArrayToByte(data, ref index);
                        byte closureTime = SystemLib.ArrayToByte(data, ref index);
                        // Reserved
                        SystemLib.ArrayToByte(data, ref index);
                        _TimeFunction.TimeWindowList.Add(new TimeWindow(startHour, startMinute, days, endHour, endMinute, unlockTime, closureTime));
                        break;
                    default:
                        index += length * 2;
                        break;
                }
                ushort endTag = SystemLib.ArrayToUShort( data, ref index );
                if( endTag != startTag )
                {
                    throw new FileException( "Start and Endtag do not match: 0x" + startTag.ToString("X2") + " / 0x" + endTag.ToString("X2") + ", " + ToString(), startTag, endTag );
                }
            }
        }

        /// <summary>
        /// Reads 4-byte special-day records. A date the DateTime constructor rejects, such as day
        /// 31 of month 2, is logged and skipped, and parsing continues with the next record.
        /// </summary>
        private void StreamToSpecialDays(byte[] data) {
            int index = 0;
            while (index < data.Length) {
                ushort startTag = SystemLib.ArrayToUShort(data, ref index);
                ushort length = SystemLib.ArrayToUShort(data, ref index);

                if (startTag == (ushort)GarlenorTimeControl.Tags.GarlenorSelectedSpecialDay) {
                    int dayBytesIndex = 0;

                    byte[] dayBytes = SystemLib.ArrayToArray(data, ref index, 4);

                    byte day = SystemLib.ArrayToByte(dayBytes, ref dayBytesIndex);
                    byte month = SystemLib.ArrayToByte(dayBytes, ref dayBytesIndex);
                    ushort year = SystemLib.ArrayToUShort(dayBytes, ref dayBytesIndex);

                    try {				
                        _SpecialDayList.Add( new SpecialDay( new DateTime( year, month, day ) ) );
                    } catch {
                        SystemDebugLog.WriteLine("Not a valid special day -> not set");
                    }
				} else {
					index += length * 2;
				}
                ushort endTag = SystemLib.ArrayToUShort(data, ref index);
                if (endTag != startTag) {
                    throw new FileException("Start and Endtag do not match: 0x" + startTag.ToString("X2") + " / 0x" + endTag.ToString("X2") + ", " + ToString(), startTag, endTag);
                }
            }
        }

        /// <summary>
        /// Reads 8-byte holiday records in the same way. If building either Date or the range
        /// throws, that holiday is logged and skipped.
        /// </summary>
        private void StreamToHolidays(byte[] data) {
            int index = 0;
            while (index < data.Length) {
                ushort startTag = SystemLib.ArrayToUShort(data, ref index);
                ushort length = SystemLib.ArrayToUShort(data, ref index);
                if (startTag == (ushort)GarlenorTimeControl.Tags.GarlenorHoliday) {

                    byte startDay = SystemLib.ArrayToByte(data, ref index);
                    byte startMonth = SystemLib.ArrayToByte(data, ref index);
                    ushort startYear = SystemLib.ArrayToUShort(data, ref index);
                    byte endDay = SystemLib.ArrayToByte(data, ref index);
                    byte endMonth = SystemLib.ArrayToByte(data, ref index);
                    ushort endYear = SystemLib.ArrayToUShort(data, ref index);

                    try {
                        _HolidayList.Add( new Holiday( new TimeStampRange( new Date( startYear, startMonth, startDay ), new Date( endYear, endMonth, endDay ) ) ) );
                    } catch {
                        SystemDebugLog.WriteLine("Not a valid holiday -> not set");
                    }
                } else {
                    index += length * 2;
                }
                ushort endTag = SystemLib.ArrayToUShort(data, ref index);
                if (endTag != startTag) {
                    throw new FileException("Start and Endtag do not match: 0x" + startTag.ToString("X2") + " / 0x" + endTag.ToString("X2") + ", " + ToString(), startTag, endTag);
                }
            }
        }

        /// <summary>
        /// Builds one profile per table entry, with the key as index and the value as window
        /// collection, but only when blockTag is the profile block tag; any other tag gives an
        /// empty collection. The result is sorted.
        /// </summary>
        private TimeProfileCollection GetTimeList( Hashtable table, ushort blockTag ) {
            TimeProfileCollection oTimeList= new TimeProfileCollection();

            foreach( DictionaryEntry entry in table ) {
                if (blockTag == (ushort)GarlenorTimeControl.Tags.GarlenorTimeProfileBlock) {
                    TimeProfile timeFrame = new TimeProfile( entry.Value as TimeWindowCollection, Convert.ToByte( entry.Key ) );
                    oTimeList.Add( timeFrame );
                } 
            }

            oTimeList.Sort();
            return oTimeList;
        }

        /// <summary>
        /// Takes from block each part this block lacks: a null rule, an index of 400 or more, empty
        /// holiday, special-day or profile collections, and a time function that is null or has no
        /// windows. block must be a BlockActTimeData, since oBlockTime is used without a null
        /// check.
        /// </summary>
        internal override void Merge( BlockBase block ) {
            base.Merge( block );
            BlockActTimeData oBlockTime = block as BlockActTimeData;

            if (DaylightSavingTime == null) {
                DaylightSavingTime = oBlockTime.DaylightSavingTime;
            }

            if (_TimeZoneIndex >= InvalidTimeIndexValue)
                TimeZoneIndex = oBlockTime.TimeZoneIndex;

            if (HolidayList.Count == 0)
                HolidayList = oBlockTime.HolidayList;

            if (SpecialDayList.Count == 0)
                SpecialDayList = oBlockTime.SpecialDayList;

            if (TimePro == null || TimePro.TimeWindowList.Count == 0)
                TimePro = oBlockTime.TimePro;

            if (TimeProfileList.Count == 0)
                TimeProfileList = oBlockTime.TimeProfileList;
        }
    }
}

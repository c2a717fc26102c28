/*
 * Maps a BoxLockConfig to the block's tagged elements and back. BinaryData discards the current
 * element list and rebuilds it from the configuration in a fixed order. The base then serializes
 * it, and its hash is kept for DataHash. The constructor that takes data lets the base split it
 * into elements and copies each known tag into the configuration. Other tags are ignored, and
 * fields without an element keep their defaults.
 */
using System;

using Symelor.Garlenor.Kabafile.Domain;

namespace Symelor.Garlenor.Kabafile
{
    /// <summary>
    /// Block 0x100B with the box lock configuration: search string (length-prefixed), segment
    /// offset (UInt32), operation time window (4 bytes), maximal usage duration in minutes,
    /// box number (UInt32, 24 bit used), time function and operation mode. Elements without a
    /// value are left out.
    /// </summary>
    internal class BlockBoxLock : BlockBase
    {
        private BoxLockConfig _BoxLockConfiguration;

        internal BoxLockConfig BoxLockConfiguration
        {
            get { return _BoxLockConfiguration; }
            set { _BoxLockConfiguration = value; }
        }

        public override byte[] BinaryData
        {
            get
            {
                // Clearing first means elements read from a file, including unknown tags, are not
                // written back.
                _BlockElementList.Clear();
                _BlockElementList.Add(new BlockElement(FT_BOXLOCK_SEARCH_STRING, _BoxLockConfiguration.FileSegmentSearchString));
                _BlockElementList.Add(new BlockElement(FT_BOXLOCK_SEGMENT_OFFSET, (uint)_BoxLockConfiguration.SegmentOffset));
                if (_BoxLockConfiguration.OperationTimeWindow != null)
                {
                    _BlockElementList.Add(new BlockElement(FT_BOXLOCK_OPERATION_TIME, _BoxLockConfiguration.OperationTimeWindow));
                }
                if (_BoxLockConfiguration.MaximalUsageDuration.HasValue)
                {
                    // TotalMinutes is rounded to the nearest whole minute with ties to even, so
                    // 90.5 minutes gives 90. More than 65535 minutes makes Convert throw an
                    // OverflowException.
                    _BlockElementList.Add(new BlockElement(FT_BOXLOCK_MAX_USAGE_DUR, Convert.ToUInt16(_BoxLockConfiguration.MaximalUsageDuration.Value.TotalMinutes)));
                }
                if (_BoxLockConfiguration.BoxNumber.HasValue)
                {
                    // Only the low 24 bits are kept, e.g. 0x01ABCDEF is written as 0xABCDEF.
                    _BlockElementList.Add(new BlockElement(FT_BOXLOCK_NUMBER, _BoxLockConfiguration.BoxNumber.Value & 0xFFFFFF));
                }
                // Both enums are stored as 16-bit values.
                _BlockElementList.Add(new BlockElement(FT_BOXLOCK_TIME_MODE, (ushort)_BoxLockConfiguration.TimeFunction));
                _BlockElementList.Add(new BlockElement(FT_BOXLOCK_OPERATION_MODE, (ushort)_BoxLockConfiguration.OperationMode));

                byte[] data = base.BinaryData;
                _DataHash = CreateHash(data);
                return data;
            }
        }

        internal override string DataHash => _DataHash;

        internal BlockBoxLock(byte[] data) : base(FT_ACT_BOXLOCK, data)
        {
            this._BoxLockConfiguration = new BoxLockConfig();
            this.StreamToProperties();
        }

        internal BlockBoxLock() : base(FT_ACT_BOXLOCK)
        {
            this._BoxLockConfiguration = new BoxLockConfig();
        }

        protected override void StreamToProperties()
        {
            base.StreamToProperties();
            byte[] bytes = null;
            // Scratch values shared by all cases of the loop below.
            ushort word = 0;
            uint value = 0;
            foreach (BlockElement element in _BlockElementList)
            {
                switch (element.Tag)
                {
                    case FT_BOXLOCK_SEARCH_STRING:
                        element.GetVal(ref bytes);
                        _BoxLockConfiguration.FileSegmentSearchString = bytes;
                        break;
                    case FT_BOXLOCK_SEGMENT_OFFSET:
                        element.GetVal(ref value);
                        // The element holds 32 bits, but only the low 16 are kept.
                        _BoxLockConfiguration.SegmentOffset = (ushort)value;
                        break;
                    case FT_BOXLOCK_OPERATION_TIME:
                        element.GetVal(ref bytes);
                        _BoxLockConfiguration.OperationTimeWindow = bytes;
                        break;
                    case FT_BOXLOCK_MAX_USAGE_DUR:
                        element.GetVal(ref word);
                        // Read back as whole minutes, e.g. 90 gives one and a half hours.
                        _BoxLockConfiguration.MaximalUsageDuration = TimeSpan.FromMinutes(word);
                        break;
                    case FT_BOXLOCK_NUMBER:
                        element.GetVal(ref value);
                        // The mask is applied on reading as well, so bits above the low 24 are
                        // dropped.
                        _BoxLockConfiguration.BoxNumber = value & 0xFFFFFF;
                        break;
                    case FT_BOXLOCK_TIME_MODE:
                        element.GetVal(ref word);
                        // The stored value is cast without a check, so one outside the enum's
                        // names gives an unnamed enum value.
                        _BoxLockConfiguration.TimeFunction = (BoxLockConfig.TimeFunctions)word;
                        break;
                    case FT_BOXLOCK_OPERATION_MODE:
                        element.GetVal(ref word);
                        _BoxLockConfiguration.OperationMode = (BoxLockConfig.OperationModes)word;
                        break;
                }
            }
        }
    }
}

/*
 * Maps a LegicCardConfiguration's segment list to nested tag blocks and back. ToObject walks the
 * sub-blocks of one SEGMENT block in order and keeps three pieces of local state: the segment
 * being filled, a pending stamp length and a pending information length. Because of that state,
 * length tags must arrive before the data they trim. ToBlock writes one SEGMENT block per segment
 * onto the file that owns the passed block, in the tag order ToObject needs. One-byte values
 * travel as two bytes with a leading 0x00, and subdivided segments hand their parts to
 * CreateSegmentPartBlock and ToSegmentPart, which share a TYPE-first layout.
 */
using Symelor.Garlenor.DTO.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.Validation;
using Symelor.Garlenor.FileHandler.Conversion;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Symelor.Garlenor.FileHandler.ConversionCardConfiguration
{
    /// <summary>
    /// Converts the "SEGMENT" block of the tagged configuration file to and from the Segments list
    /// of a LegicCardConfiguration. Each segment is stored as its own SEGMENT block, and its
    /// sub-blocks are read in file order. A SEGMENT_FUNCTION sub-block must come first because it
    /// creates the segment that every later tag writes into.
    /// </summary>
    internal class LegicCardConfigurationSegmentConverter : IConverter<LegicCardConfiguration>
    {
        #region Поля, свойства

        /// <summary>
        /// Строковый идентификатор элемента
        /// </summary>
        public string TagIdentifier
        {
            get
            {
                // ToObject compares incoming blocks against the literal "SEGMENT" rather than this
                // property, while ToBlock looks up the tag value through it. Both must name the
                // same tag for a written file to be read back.
                return "SEGMENT";
            }
        }

        /// <summary>
        /// Neither ToObject nor ToBlock reads this constant, so changing it affects only code
        /// outside this class that reads SequenceIndex.
        /// </summary>
        public int SequenceIndex
        {
            get
            {
                return 1;
            }
        }

        #endregion

        #region Методы

        /// <summary>
        /// [ru] Сконвертировать данные из временного объекта в объекты структуры DTO[ru]
        /// </summary>
        /// <param name="block"></param>
        /// <param name="cardConfig"></param>
        public void ToObject(Block block, LegicCardConfiguration cardConfig, ref ValidationResult validationResult)
        {
            // The logging call is guarded so that the reflection lookup of the current method runs
            // only when logging is switched on.
            if (Logger.IsOn)
                Logger.Log(MethodBase.GetCurrentMethod());

            // This runs before the early return, so the ref argument is handled even when the
            // block is skipped. No other statement in this method reads or adds to
            // validationResult, so payload problems are not recorded there; a Data array that is
            // too short, for instance, raises an exception instead.
            ValidationResult.EnsureNotNull(ref validationResult);

            // A leaf block has no sub-blocks to walk. A block with any tag other than SEGMENT
            // leaves cardConfig unchanged, and in that case the Segments list is not created
            // either.
            if (block.IsLeaf || block.TagIdentifier != "SEGMENT")
                return;

            // The list is created only when missing, so each call appends to what earlier calls
            // produced. Reading three SEGMENT blocks in turn yields three segments in the order
            // the blocks were passed in, and segments already in the config stay ahead of the new
            // ones.
            if (cardConfig.Segments == null)
                cardConfig.Segments = new List<BaseSegmentType>();

            // This is the segment that every non-function tag writes into. It starts as null on
            // each call, so segment state does not carry over from one SEGMENT block to the next;
            // only the Segments list does.
            BaseSegmentType currentSegment = null;

            // Both lengths live for the whole call rather than per segment, and both start at 0.
            // If one SEGMENT block held two segments, the second would see the first segment's
            // stamp length unless its own SEGMENT_STAMP_LENGTH came first.
            ushort length = 0;
            uint informationLength = 0;

            // Sub-blocks are handled strictly in file order. A tag identifier that matches none of
            // the cases below is passed over without effect, so unknown tags are ignored rather
            // than rejected.
            foreach (Block subBlock in block.SubBlocks)
            {
                switch (subBlock.TagIdentifier)
                {
                    case "SEGMENT_FUNCTION":
                        // One-byte values are stored as two bytes with a leading 0x00, so the
                        // value is read from index 1. A Data array shorter than two bytes throws
                        // here.
                        var function = (SegmentFunction)subBlock.Data[1];
                        // This switch is the inverse of the type test chain in ToBlock. A new
                        // segment type needs a case here and a matching test there; otherwise a
                        // written segment comes back as a DataSegment through the default branch.
                        switch (function)
                        {
                            case SegmentFunction.Data:
                                currentSegment = new DataSegment();
                                break;
                            case SegmentFunction.Access:
                                currentSegment = new LegicAccessSegment();
                                break;
                            case SegmentFunction.ActuatorStatus:
                                currentSegment = new ActuatorStatusSegment();
                                break;
                            case SegmentFunction.Traceback:
                                currentSegment = new TracebackSegment();
                                break;
                            case SegmentFunction.AdvantID:
                                currentSegment = new AdvantIDSegment();
                                break;
                            case SegmentFunction.CardLink:
                                currentSegment = new CardLinkSegment();
                                break;
                            case SegmentFunction.LockerLock:
                                currentSegment = new LockerLockSegment();
                                break;
                            case SegmentFunction.FreeSelection:
                                currentSegment = new FreeSelectionSegment();
                                break;
                            case SegmentFunction.OSS:
                                currentSegment = new OSSSegment();
                                break;
                            case SegmentFunction.Biometric:
                                currentSegment = new BiometricSegment();
                                break;
                            case SegmentFunction.Ident:
                                currentSegment = new IdentificationSegment();
                                break;
                            case SegmentFunction.EDataIdent:
                                currentSegment = new EDataIdentificationSegment();
                                break;
                            case SegmentFunction.CustomIdent:
                                currentSegment = new CustomIdentificationSegment();
                                break;
                            case SegmentFunction.KGH:
                                currentSegment = new KGHSegment();
                                break;
                            case SegmentFunction.SubDivided:
                                currentSegment = new SubDividedSegment();
                                break;
                            // An unrecognised function code still produces a DataSegment, so the
                            // segment keeps its place in the list and the tags after it still have
                            // a target.
                            default:
                                currentSegment = new DataSegment();
                                break;
                        }

                        // The segment is added as soon as it is created and then filled in by
                        // reference. The tags that follow within this SEGMENT block all modify
                        // this last-added segment.
                        cardConfig.Segments.Add(currentSegment);
                        break;
                    // The Id is decoded as an unsigned 32-bit big-endian value, the counterpart of
                    // segment.Id.ToByteArrayBigEndian in ToBlock.
                    case "SEGMENT_ID":
                        // A missing payload gives Id 0. If no SEGMENT_FUNCTION tag came before
                        // this one, currentSegment is null and the assignment throws.
                        currentSegment.Id = subBlock.Data == null ? 0 : subBlock.Data.ToUInt32BigEndian();
                        break;
                    case "SEGMENT_STAMP_LENGTH":
                        // The stamp length is kept for the whole SEGMENT block. It is only applied
                        // if SEGMENT_STAMP_LENGTH is read before SEGMENT_STAMP_DATA; otherwise the
                        // length is still 0 and all stamp bytes are dropped.
                        length = subBlock.Data.ToUInt16BigEndian();
                        break;
                    case "SEGMENT_STAMP_DATA":
                        // The payload is copied into a new List<byte>, so the trim that follows
                        // works on that list and leaves subBlock.Data as it was read.
                        currentSegment.StampData = new List<byte>(subBlock.Data);

                        // The writer pads odd-length stamp data with one 0x00 byte, and this trim
                        // removes it again. For example, a length of 3 with 4 stored bytes keeps
                        // the first 3 bytes.
                        if (currentSegment.StampData.Count > length)
                            currentSegment.StampData = currentSegment.StampData.GetRange(0, length);

                        break;
                    // The three CRC tags reach the segment through an as-cast. For a segment that
                    // does not derive from DataAndLegicAccessBaseSegmentType, the cast yields null
                    // and the assignment throws a NullReferenceException. The same pattern holds
                    // for every type-specific tag below.
                    case "DATA_AND_ACCESS_SEGMENT_CRC_TYPE":
                        (currentSegment as DataAndLegicAccessBaseSegmentType).CrcType = (CrcType)subBlock.Data[1];
                        break;
                    case "DATA_AND_ACCESS_SEGMENT_CRC_FLAGS":
                        (currentSegment as DataAndLegicAccessBaseSegmentType).CrcFlagsPrime = (CrcFlagsPrime)subBlock.Data[1];
                        break;
                    // The CRC address is decoded as an unsigned 16-bit big-endian value from the
                    // whole payload.
                    case "DATA_AND_ACCESS_SEGMENT_CRC_ADR":
                        (currentSegment as DataAndLegicAccessBaseSegmentType).CrcAdress = subBlock.Data.ToUInt16BigEndian();
                        break;
                    case "DATA_SEGMENT_ENCRYPTION":
                        // The file's encryption codes are mapped one by one to the DTO enum. Any
                        // code not listed here reads as ActiveModeB, which is the same default the
                        // writer uses.
                        var encryption = (DataSegmentEncryption)subBlock.Data[1];
                        switch (encryption)
                        {
                            case DataSegmentEncryption.ModeA:
                                (currentSegment as DataSegment).SegmentEncryption = SegmentEncryption.ModeA;
                                break;
                            case DataSegmentEncryption.ModeB:
                                (currentSegment as DataSegment).SegmentEncryption = SegmentEncryption.ModeB;
                                break;
                            case DataSegmentEncryption.Encrypted:
                                (currentSegment as DataSegment).SegmentEncryption = SegmentEncryption.Encrypted;
                                break;
                            case DataSegmentEncryption.StartModeB:
                                (currentSegment as DataSegment).SegmentEncryption = SegmentEncryption.StartModeB;
                                break;
                            case DataSegmentEncryption.ActiveModeB:
                            default:
                                (currentSegment as DataSegment).SegmentEncryption = SegmentEncryption.ActiveModeB;
                                break;
                        }
                        break;
                    // ToBlock emits the DATA_SEGMENT tags together for each DataSegment, but on
                    // reading each one stands alone. A missing tag leaves its property at whatever
                    // the new DataSegment instance holds.
                    case "DATA_SEGMENT_READ_ONLY_LENGTH":
                        (currentSegment as DataSegment).ReadOnlyLength = subBlock.Data.ToUInt16BigEndian();
                        break;
                    // The flag occupies byte 1 of a padded pair. ToBoolean turns it back into a
                    // bool, the counterpart of the ToByte call the writer uses.
                    case "DATA_SEGMENT_IS_WHOLE_SEGMENT_READ_ONLY":
                        (currentSegment as DataSegment).IsWholeSegmentReadOnly = subBlock.Data[1].ToBoolean();
                        break;
                    case "DATA_SEGMENT_W_R_PROTECTION_KEY_LENGTH":
                        (currentSegment as DataSegment).WriteReadProtectionKeyLength = subBlock.Data.ToUInt16BigEndian();
                        break;
                    case "DATA_SEGMENT_DATA_LENGTH":
                        (currentSegment as DataSegment).SegmentDataLength = subBlock.Data.ToUInt16BigEndian();
                        break;
                    // The payload is first copied whole and then narrowed to its first three
                    // bytes, which drops the 0x00 the writer appends. A stored customer number
                    // longer than three bytes is cut to three, and a payload shorter than three
                    // bytes makes GetRange throw an ArgumentException.
                    case "EDATA_IDENT_SEGMENT_CUSTOMER_NR":
                        (currentSegment as EDataIdentificationSegment).CustomerNumber = new List<byte>(subBlock.Data);
                        (currentSegment as EDataIdentificationSegment).CustomerNumber =
                            (currentSegment as EDataIdentificationSegment).CustomerNumber.GetRange(0, 3);
                        break;
                    // Both LEGIC access lengths are decoded as unsigned 32-bit big-endian values,
                    // mirroring ToBlock's ToByteArrayBigEndian calls on the same properties.
                    case "LEGIC_ACCESS_SEGMENT_R_O_LENGTH_ID_UD":
                        (currentSegment as LegicAccessSegment).ReadOnlyLengthIdUd = subBlock.Data.ToUInt32BigEndian();
                        break;
                    case "LEGIC_ACCESS_SEGMENT_W_PROT_KEY_LENGTH":
                        (currentSegment as LegicAccessSegment).WriteProtectionKeyLength = subBlock.Data.ToUInt32BigEndian();
                        break;
                    // The ID number has no length tag and no pad byte to strip, so its list gets
                    // exactly as many bytes as the payload carries.
                    case "LEGIC_ACCESS_SEGMENT_ID_NUMBER":
                        (currentSegment as LegicAccessSegment).IdNumber = new List<byte>(subBlock.Data);
                        break;
                    // Media version and TMPF are single bytes, each taken from index 1 of its
                    // padded two-byte payload.
                    case "LEGIC_ACCESS_SEGMENT_MEDIA_VERSION":
                        (currentSegment as LegicAccessSegment).MediaVersion = subBlock.Data[1];
                        break;
                    case "LEGIC_ACCESS_SEGMENT_TMPF":
                        (currentSegment as LegicAccessSegment).Tmpf = subBlock.Data[1];
                        break;
                    // A subdivided segment may have several SUB_DIVIDED_SEGMENT blocks. The parts
                    // list is created only once, so each block adds its parts to the existing
                    // list.
                    case "SUB_DIVIDED_SEGMENT":
                        if ((currentSegment as SubDividedSegment).SegmentParts == null)
                            (currentSegment as SubDividedSegment).SegmentParts = new List<SegmentPart>();
                        // ToSegmentPart walks this sub-block's own children, so the TYPE, OFFSET
                        // and LENGTH tags sit one level below SUB_DIVIDED_SEGMENT.
                        ToSegmentPart((currentSegment as SubDividedSegment).SegmentParts, subBlock);
                        break;
                    // Unlike SUB_DIVIDED_SEGMENT, this tag replaces the list each time it appears.
                    // If one segment held two CID_DATA blocks, only the snippets of the last would
                    // remain. The CN and PIN list tags below behave the same way.
                    case "CUSTOM_IDENT_SEGMENT_CID_DATA":
                        (currentSegment as CustomIdentificationSegment).CidData = new List<CustomIdentificationSnippet>();
                        // cidData points at the snippet most recently started. It stays null until
                        // the first _S tag, and the switch skips child tags with any other
                        // identifier.
                        CustomIdentificationSnippet cidData = null;
                        foreach (Block subdataSubBlock in subBlock.SubBlocks)
                        {
                            switch (subdataSubBlock.TagIdentifier)
                            {
                                // Every snippet begins with an "_S" (start) tag, which creates the
                                // snippet. The _L, _MANUAL and _SOURCE tags that follow fill in
                                // that snippet, and they throw if no _S tag has come before them.
                                case "CUSTOM_IDENT_SEGMENT_CID_DATA_S":
                                    cidData = new CustomIdentificationSnippet();
                                    // Start is decoded as an unsigned 32-bit value. The snippet is
                                    // added to CidData before its length or data arrive, so the
                                    // later tags fill an object that is already in the list.
                                    cidData.Start = subdataSubBlock.Data.ToUInt32BigEndian();
                                    (currentSegment as CustomIdentificationSegment).CidData.Add(cidData);
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_CID_DATA_L":
                                    cidData.Length = subdataSubBlock.Data.ToUInt32BigEndian();
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_CID_DATA_MANUAL":
                                    // ManualData is created on the first MANUAL tag, so a snippet
                                    // with no MANUAL tags keeps a null list. ToBlock writes no
                                    // MANUAL tags for a null or an empty list, so after a round
                                    // trip an empty ManualData comes back as null.
                                    if (cidData.ManualData == null)
                                        cidData.ManualData = new List<byte>();
                                    // Each MANUAL tag adds one byte, read from index 1 of its
                                    // padded two-byte payload.
                                    cidData.ManualData.Add(subdataSubBlock.Data[1]);
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_CID_DATA_SOURCE":
                                    // The source byte is cast straight to DataSource with no range
                                    // check, so a byte value with no named member stays as a plain
                                    // numeric enum value.
                                    cidData.DataSource = (DataSource)subdataSubBlock.Data[1];
                                    break;
                            }
                        }
                        break;
                    // Index snippets use the base type, which has only Start and Length, so the
                    // CID_INDEX children know only the _S and _L tags. A fresh list replaces any
                    // earlier one.
                    case "CUSTOM_IDENT_SEGMENT_CID_INDEX":
                        (currentSegment as CustomIdentificationSegment).CidIndexes = new List<CustomIdentificationSnippetBase>();
                        CustomIdentificationSnippetBase cidIndex = null;
                        foreach (Block subdataSubBlock in subBlock.SubBlocks)
                        {
                            switch (subdataSubBlock.TagIdentifier)
                            {
                                case "CUSTOM_IDENT_SEGMENT_CID_INDEX_S":
                                    cidIndex = new CustomIdentificationSnippetBase();
                                    cidIndex.Start = subdataSubBlock.Data.ToUInt32BigEndian();
                                    (currentSegment as CustomIdentificationSegment).CidIndexes.Add(cidIndex);
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_CID_INDEX_L":
                                    cidIndex.Length = subdataSubBlock.Data.ToUInt32BigEndian();
                                    break;
                            }
                        }
                        break;
                    // Each encoding byte is cast directly to its enum. ToBlock writes all three
                    // encoding tags for every custom identification segment, so these cases run
                    // for each such segment it produced.
                    case "CUSTOM_IDENT_SEGMENT_CID_ENC":
                        (currentSegment as CustomIdentificationSegment).CidEncoding =
                            (CustomIdentSegmentCidEnc)subBlock.Data[1];
                        break;
                    // Customer number data follows the CID_DATA layout under its own tag names: _S
                    // starts a snippet, _L sets its length, each _MANUAL adds one byte and _SOURCE
                    // sets the data source.
                    case "CUSTOM_IDENT_SEGMENT_CN_DATA":
                        (currentSegment as CustomIdentificationSegment).CustomerNumberData = new List<CustomIdentificationSnippet>();
                        CustomIdentificationSnippet cnData = null;
                        foreach (Block subdataSubBlock in subBlock.SubBlocks)
                        {
                            switch (subdataSubBlock.TagIdentifier)
                            {
                                case "CUSTOM_IDENT_SEGMENT_CN_DATA_S":
                                    cnData = new CustomIdentificationSnippet();
                                    cnData.Start = subdataSubBlock.Data.ToUInt32BigEndian();
                                    (currentSegment as CustomIdentificationSegment).CustomerNumberData.Add(cnData);
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_CN_DATA_L":
                                    cnData.Length = subdataSubBlock.Data.ToUInt32BigEndian();
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_CN_DATA_MANUAL":
                                    if (cnData.ManualData == null)
                                        cnData.ManualData = new List<byte>();
                                    cnData.ManualData.Add(subdataSubBlock.Data[1]);
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_CN_DATA_SOURCE":
                                    cnData.DataSource = (DataSource)subdataSubBlock.Data[1];
                                    break;
                            }
                        }
                        break;
                    // Customer number indexes are Start and Length pairs, read the same way as the
                    // CID indexes into their own fresh list.
                    case "CUSTOM_IDENT_SEGMENT_CN_INDEX":
                        (currentSegment as CustomIdentificationSegment).CustomerNumberIndexes = new List<CustomIdentificationSnippetBase>();
                        CustomIdentificationSnippetBase cnIndex = null;
                        foreach (Block subdataSubBlock in subBlock.SubBlocks)
                        {
                            switch (subdataSubBlock.TagIdentifier)
                            {
                                case "CUSTOM_IDENT_SEGMENT_CN_INDEX_S":
                                    cnIndex = new CustomIdentificationSnippetBase();
                                    cnIndex.Start = subdataSubBlock.Data.ToUInt32BigEndian();
                                    (currentSegment as CustomIdentificationSegment).CustomerNumberIndexes.Add(cnIndex);
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_CN_INDEX_L":
                                    cnIndex.Length = subdataSubBlock.Data.ToUInt32BigEndian();
                                    break;
                            }
                        }
                        break;
                    case "CUSTOM_IDENT_SEGMENT_CN_ENC":
                        (currentSegment as CustomIdentificationSegment).CustomerNumberEncoding =
                            (CustomIdentSegmentCnEnc)subBlock.Data[1];
                        break;
                    // PIN data snippets use the same _S, _L, _MANUAL and _SOURCE sequence, and the
                    // list is recreated whenever this tag appears.
                    case "CUSTOM_IDENT_SEGMENT_PIN_DATA":
                        (currentSegment as CustomIdentificationSegment).PinData = new List<CustomIdentificationSnippet>();
                        CustomIdentificationSnippet pinData = null;
                        foreach (Block subdataSubBlock in subBlock.SubBlocks)
                        {
                            switch (subdataSubBlock.TagIdentifier)
                            {
                                case "CUSTOM_IDENT_SEGMENT_PIN_DATA_S":
                                    pinData = new CustomIdentificationSnippet();
                                    pinData.Start = subdataSubBlock.Data.ToUInt32BigEndian();
                                    (currentSegment as CustomIdentificationSegment).PinData.Add(pinData);
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_PIN_DATA_L":
                                    pinData.Length = subdataSubBlock.Data.ToUInt32BigEndian();
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_PIN_DATA_MANUAL":
                                    if (pinData.ManualData == null)
                                        pinData.ManualData = new List<byte>();
                                    pinData.ManualData.Add(subdataSubBlock.Data[1]);
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_PIN_DATA_SOURCE":
                                    pinData.DataSource = (DataSource)subdataSubBlock.Data[1];
                                    break;
                            }
                        }
                        break;
                    // PIN indexes carry only Start and Length. Each _S tag opens the entry that
                    // the following _L tag completes.
                    case "CUSTOM_IDENT_SEGMENT_PIN_INDEX":
                        (currentSegment as CustomIdentificationSegment).PinIndexes = new List<CustomIdentificationSnippetBase>();
                        CustomIdentificationSnippetBase pinIndex = null;
                        foreach (Block subdataSubBlock in subBlock.SubBlocks)
                        {
                            switch (subdataSubBlock.TagIdentifier)
                            {
                                case "CUSTOM_IDENT_SEGMENT_PIN_INDEX_S":
                                    pinIndex = new CustomIdentificationSnippetBase();
                                    pinIndex.Start = subdataSubBlock.Data.ToUInt32BigEndian();
                                    (currentSegment as CustomIdentificationSegment).PinIndexes.Add(pinIndex);
                                    break;
                                case "CUSTOM_IDENT_SEGMENT_PIN_INDEX_L":
                                    pinIndex.Length = subdataSubBlock.Data.ToUInt32BigEndian();
                                    break;
                            }
                        }
                        break;
                    // The PIN encoding byte is taken from index 1 and cast to
                    // CustomIdentSegmentPinEnc.
                    case "CUSTOM_IDENT_SEGMENT_PIN_ENC":
                        (currentSegment as CustomIdentificationSegment).PinEncoding =
                            (CustomIdentSegmentPinEnc)subBlock.Data[1];
                        break;
                    case "CUSTOM_IDENT_SEGMENT_INFO_LENGTH":
                        // The length is kept until the INFO_DATA tag arrives, so it must be read
                        // first. Otherwise the length is still 0 and every information byte is
                        // dropped.
                        informationLength = subBlock.Data.ToUInt32BigEndian();
                        break;
                    case "CUSTOM_IDENT_SEGMENT_INFO_DATA":
                        // Each byte of the payload becomes one uint index. Bytes beyond the
                        // declared length are cut off; for example, length 3 with payload 01 02 03
                        // 00 gives the indexes [1, 2, 3].
                        var customInformationIndexes = new List<byte>(subBlock.Data);
                        // The declared length is a uint, but GetRange needs an int, hence the
                        // cast. A payload no longer than the declared length is kept unchanged, so
                        // a declared length larger than the payload keeps every byte.
                        if (customInformationIndexes.Count > informationLength)
                            customInformationIndexes = customInformationIndexes.GetRange(0, (int)informationLength);
                        (currentSegment as CustomIdentificationSegment).CustomInformationIndexes =
                            customInformationIndexes.Select(b => (uint)b).ToList();
                        break;
                }
            }
        }

        /// <summary>
        /// [ru] Сконвертировать данные из объекта структуры DTO во временные объекты [ru]
        /// </summary>
        /// <param name="cardConfig"></param>
        /// <param name="block"></param>
        public void ToBlock(LegicCardConfiguration cardConfig, Block block)
        {
            // Nothing is written for a null config, a null list or an empty list, and in those
            // cases the passed block is not read at all.
            if (cardConfig != null && cardConfig.Segments != null && cardConfig.Segments.Count > 0)
            {
                // Segment blocks are attached to the file that owns the passed block, not to the
                // passed block itself. Each segment becomes a separate SEGMENT block added through
                // the file's AddSubBlock.
                var symelorFile = block.SymelorFile;
                foreach (var segment in cardConfig.Segments)
                {
                    // Every segment gets a new block, which fits ToObject's per-call state: each
                    // call starts with a null current segment and zero lengths.
                    var segmentBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                    // TagIdentifier is the tag of this converter, "SEGMENT".
                    segmentBlock.TagValue = TagInfo.InstanceLegicCardConfiguration[this.TagIdentifier].TagValue;
                    symelorFile.AddSubBlock(segmentBlock);

                    var subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                    subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["SEGMENT_FUNCTION"].TagValue;

                    // The "is" checks run in sequence, and the first match decides the function
                    // code. If one of these types derives from another, the subtype has to be
                    // tested before its base type, or it would be written with the base type's
                    // code.
                    var function = SegmentFunction.Data;
                    // A segment whose type matches none of these tests keeps the Data code set
                    // above. The final DataSegment test sets the same value, so such a segment
                    // reads back as a plain DataSegment.
                    if (segment is ActuatorStatusSegment)
                        function = SegmentFunction.ActuatorStatus;
                    else if (segment is AdvantIDSegment)
                        function = SegmentFunction.AdvantID;
                    else if (segment is CardLinkSegment)
                        function = SegmentFunction.CardLink;
                    else if (segment is LockerLockSegment)
                        function = SegmentFunction.LockerLock;
                    else if (segment is FreeSelectionSegment)
                        function = SegmentFunction.FreeSelection;
                    else if (segment is OSSSegment)
                        function = SegmentFunction.OSS;
                    else if (segment is BiometricSegment)
                        function = SegmentFunction.Biometric;
                    else if (segment is TracebackSegment)
                        function = SegmentFunction.Traceback;
                    else if (segment is IdentificationSegment)
                        function = SegmentFunction.Ident;
                    else if (segment is EDataIdentificationSegment)
                        function = SegmentFunction.EDataIdent;
                    else if (segment is CustomIdentificationSegment)
                        function = SegmentFunction.CustomIdent;
                    else if (segment is KGHSegment)
                        function = SegmentFunction.KGH;
                    else if (segment is SubDividedSegment)
                        function = SegmentFunction.SubDivided;
                    else if (segment is LegicAccessSegment)
                        function = SegmentFunction.Access;
                    else if (segment is DataSegment)
                        function = SegmentFunction.Data;

                    //Значения дополняются 0, так как каждый идентификатор мы не закладываем 2хбайтным.
                    subBlock.Data = new byte[] { 0x00, (byte)function };
                    segmentBlock.AddSubBlock(subBlock);

                    // The Id tag is written right after the function tag, so it lands on the
                    // segment that tag creates.
                    subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                    subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["SEGMENT_ID"].TagValue;
                    // The segment Id is always written, even when it is zero, so the reader never
                    // falls back to its null-payload default.
                    subBlock.Data = segment.Id.ToByteArrayBigEndian();
                    segmentBlock.AddSubBlock(subBlock);

                    // Stamp tags are skipped for a null or empty list. On reading, StampData is
                    // then left as the new segment instance holds it.
                    if (segment.StampData != null && segment.StampData.Count > 0)
                    {
                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["SEGMENT_STAMP_LENGTH"].TagValue;
                        // The length recorded is the true count before padding, and the reader
                        // uses it to cut off the pad byte.
                        subBlock.Data = ((ushort)segment.StampData.Count).ToByteArrayBigEndian();
                        segmentBlock.AddSubBlock(subBlock);

                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["SEGMENT_STAMP_DATA"].TagValue;
                        // ToArray returns a copy, so the padding below extends that copy and
                        // leaves segment.StampData at its true length.
                        subBlock.Data = segment.StampData.ToArray();
                        // Stamp data is padded to an even byte count. For example, 3 bytes are
                        // stored as 4 bytes, while the length tag still says 3.
                        if (subBlock.Data.Length % 2 != 0)
                        {
                            var paddedStampData = new List<byte>(subBlock.Data);
                            paddedStampData.Add(0x00);
                            subBlock.Data = paddedStampData.ToArray();
                        }
                        segmentBlock.AddSubBlock(subBlock);
                    }

                    // Every DataSegment, including any subtype of it, gets all five DATA_SEGMENT
                    // tags here, independent of the else-if chain further down.
                    if (segment is DataSegment dataSegment)
                    {
                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["DATA_SEGMENT_ENCRYPTION"].TagValue;
                        // This mapping mirrors the reader, so that encryption values survive a
                        // write followed by a read. Any value not listed is written as
                        // ActiveModeB.
                        var encryption = DataSegmentEncryption.ActiveModeB;
                        switch (dataSegment.SegmentEncryption)
                        {
                            case SegmentEncryption.ModeA:
                                encryption = DataSegmentEncryption.ModeA;
                                break;
                            case SegmentEncryption.ModeB:
                                encryption = DataSegmentEncryption.ModeB;
                                break;
                            case SegmentEncryption.Encrypted:
                                encryption = DataSegmentEncryption.Encrypted;
                                break;
                            case SegmentEncryption.StartModeB:
                                encryption = DataSegmentEncryption.StartModeB;
                                break;
                            case SegmentEncryption.ActiveModeB:
                            default:
                                encryption = DataSegmentEncryption.ActiveModeB;
                                break;
                        }
                        // The DTO value is translated to the file's enum first and only then
                        // narrowed to a byte. The stored code therefore follows
                        // DataSegmentEncryption's numbering, not SegmentEncryption's.
                        subBlock.Data = new byte[] { 0x00, (byte)encryption };
                        segmentBlock.AddSubBlock(subBlock);

                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["DATA_SEGMENT_READ_ONLY_LENGTH"].TagValue;
                        // ToObject decodes each of the three DATA_SEGMENT lengths written here
                        // with ToUInt16BigEndian.
                        subBlock.Data = dataSegment.ReadOnlyLength.ToByteArrayBigEndian();
                        segmentBlock.AddSubBlock(subBlock);

                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["DATA_SEGMENT_IS_WHOLE_SEGMENT_READ_ONLY"].TagValue;
                        // The flag goes into the second byte, where the reader's Data[1] index
                        // finds it.
                        subBlock.Data = new byte[] { 0x00, dataSegment.IsWholeSegmentReadOnly.ToByte() };
                        segmentBlock.AddSubBlock(subBlock);

                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["DATA_SEGMENT_W_R_PROTECTION_KEY_LENGTH"].TagValue;
                        subBlock.Data = dataSegment.WriteReadProtectionKeyLength.ToByteArrayBigEndian();
                        segmentBlock.AddSubBlock(subBlock);

                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["DATA_SEGMENT_DATA_LENGTH"].TagValue;
                        subBlock.Data = dataSegment.SegmentDataLength.ToByteArrayBigEndian();
                        segmentBlock.AddSubBlock(subBlock);
                    }

                    // A custom identification segment writes its encoding tags even when the
                    // matching lists are empty. Each list block is written only when the list has
                    // entries, and the _S, _L, (_MANUAL) and _SOURCE order matches what the reader
                    // expects.
                    if (segment is CustomIdentificationSegment customIdentificationSegment)
                    {
                        // The CID_DATA block is added to the segment first and then filled. Each
                        // snippet's tags become children of this block, not of segmentBlock, which
                        // is the nesting ToObject walks through subBlock.SubBlocks.
                        if (customIdentificationSegment.CidData != null && customIdentificationSegment.CidData.Count > 0)
                        {
                            subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                            subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CID_DATA"].TagValue;
                            segmentBlock.AddSubBlock(subBlock);

                            // For example, a snippet with Start 2, Length 4 and ManualData [0x05,
                            // 0x07] becomes five sibling tags: _S, _L, a _MANUAL carrying 00 05, a
                            // _MANUAL carrying 00 07, and _SOURCE.
                            foreach (var customIdent in customIdentificationSegment.CidData)
                            {
                                var userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CID_DATA_S"].TagValue;
                                userBlock.Data = customIdent.Start.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);

                                userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CID_DATA_L"].TagValue;
                                userBlock.Data = customIdent.Length.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);

                                if (customIdent.ManualData != null)
                                {
                                    foreach (var manualByte in customIdent.ManualData)
                                    {
                                        userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                        userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CID_DATA_MANUAL"].TagValue;
                                        userBlock.Data = new byte[] { 0x00, manualByte };
                                        subBlock.AddSubBlock(userBlock);
                                    }
                                }

                                // The _SOURCE tag closes each snippet and comes after its length
                                // and manual bytes.
                                userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CID_DATA_SOURCE"].TagValue;
                                userBlock.Data = new byte[] { 0x00, (byte)customIdent.DataSource };
                                subBlock.AddSubBlock(userBlock);
                            }
                        }
                        // Index snippets are written as _S and _L pairs only, with no data or
                        // source tags, mirroring the base snippet type.
                        if (customIdentificationSegment.CidIndexes != null && customIdentificationSegment.CidIndexes.Count > 0)
                        {
                            subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                            subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CID_INDEX"].TagValue;
                            segmentBlock.AddSubBlock(subBlock);

                            foreach (var customIdent in customIdentificationSegment.CidIndexes)
                            {
                                var userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CID_INDEX_S"].TagValue;
                                userBlock.Data = customIdent.Start.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);

                                userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CID_INDEX_L"].TagValue;
                                userBlock.Data = customIdent.Length.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);
                            }
                        }
                        // Writing the CID encoding outside the list check means the encoding value
                        // is kept even when the segment has no CID data.
                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CID_ENC"].TagValue;
                        subBlock.Data = new byte[] { 0x00, (byte)customIdentificationSegment.CidEncoding };
                        segmentBlock.AddSubBlock(subBlock);

                        // Customer number data repeats the CID_DATA layout with CN_ tag names.
                        if (customIdentificationSegment.CustomerNumberData != null && customIdentificationSegment.CustomerNumberData.Count > 0)
                        {
                            subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                            subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CN_DATA"].TagValue;
                            segmentBlock.AddSubBlock(subBlock);

                            foreach (var customIdent in customIdentificationSegment.CustomerNumberData)
                            {
                                var userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CN_DATA_S"].TagValue;
                                userBlock.Data = customIdent.Start.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);

                                userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CN_DATA_L"].TagValue;
                                userBlock.Data = customIdent.Length.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);

                                if (customIdent.ManualData != null)
                                {
                                    foreach (var manualByte in customIdent.ManualData)
                                    {
                                        userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                        userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CN_DATA_MANUAL"].TagValue;
                                        userBlock.Data = new byte[] { 0x00, manualByte };
                                        subBlock.AddSubBlock(userBlock);
                                    }
                                }
                                userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CN_DATA_SOURCE"].TagValue;
                                userBlock.Data = new byte[] { 0x00, (byte)customIdent.DataSource };
                                subBlock.AddSubBlock(userBlock);
                            }
                        }
                        // Customer number indexes are written only when the list has entries. A
                        // null list and an empty list both produce no CN_INDEX block, and the
                        // reader then leaves the property as the new instance holds it.
                        if (customIdentificationSegment.CustomerNumberIndexes != null && customIdentificationSegment.CustomerNumberIndexes.Count > 0)
                        {
                            subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                            subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CN_INDEX"].TagValue;
                            segmentBlock.AddSubBlock(subBlock);

                            foreach (var customIdent in customIdentificationSegment.CustomerNumberIndexes)
                            {
                                var userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CN_INDEX_S"].TagValue;
                                userBlock.Data = customIdent.Start.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);

                                userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CN_INDEX_L"].TagValue;
                                userBlock.Data = customIdent.Length.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);
                            }
                        }
                        // The CN encoding byte is written even when both customer number lists are
                        // empty, so the chosen encoding survives a round trip.
                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_CN_ENC"].TagValue;
                        subBlock.Data = new byte[] { 0x00, (byte)customIdentificationSegment.CustomerNumberEncoding };
                        segmentBlock.AddSubBlock(subBlock);

                        // PIN data uses the same snippet layout. Its ManualData loop writes one
                        // padded MANUAL tag per byte in list order, and the reader appends the
                        // bytes back in that same order.
                        if (customIdentificationSegment.PinData != null && customIdentificationSegment.PinData.Count > 0)
                        {
                            subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                            subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_PIN_DATA"].TagValue;
                            segmentBlock.AddSubBlock(subBlock);

                            foreach (var customIdent in customIdentificationSegment.PinData)
                            {
                                var userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_PIN_DATA_S"].TagValue;
                                userBlock.Data = customIdent.Start.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);

                                userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_PIN_DATA_L"].TagValue;
                                userBlock.Data = customIdent.Length.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);

                                if (customIdent.ManualData != null)
                                {
                                    foreach (var manualByte in customIdent.ManualData)
                                    {
                                        userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                        userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_PIN_DATA_MANUAL"].TagValue;
                                        userBlock.Data = new byte[] { 0x00, manualByte };
                                        subBlock.AddSubBlock(userBlock);
                                    }
                                }

                                userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_PIN_DATA_SOURCE"].TagValue;
                                userBlock.Data = new byte[] { 0x00, (byte)customIdent.DataSource };
                                subBlock.AddSubBlock(userBlock);
                            }
                        }

                        // Like the other index lists, PIN indexes carry only Start and Length for
                        // each entry.
                        if (customIdentificationSegment.PinIndexes != null && customIdentificationSegment.PinIndexes.Count > 0)
                        {
                            subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                            subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_PIN_INDEX"].TagValue;
                            segmentBlock.AddSubBlock(subBlock);

                            foreach (var customIdent in customIdentificationSegment.PinIndexes)
                            {
                                var userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_PIN_INDEX_S"].TagValue;
                                userBlock.Data = customIdent.Start.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);

                                userBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                                userBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_PIN_INDEX_L"].TagValue;
                                userBlock.Data = customIdent.Length.ToByteArrayBigEndian();
                                subBlock.AddSubBlock(userBlock);
                            }
                        }
                        // As with the CID and CN encodings, the PIN encoding is written
                        // unconditionally for a custom identification segment.
                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_PIN_ENC"].TagValue;
                        subBlock.Data = new byte[] { 0x00, (byte)customIdentificationSegment.PinEncoding };
                        segmentBlock.AddSubBlock(subBlock);

                        // The information indexes are written as a length tag followed by a data
                        // tag, and only when there is at least one index.
                        if (customIdentificationSegment.CustomInformationIndexes != null && customIdentificationSegment.CustomInformationIndexes.Count > 0)
                        {
                            subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                            subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_INFO_LENGTH"].TagValue;
                            // The count is written as INFO_LENGTH so the reader knows how many
                            // information bytes to keep. Each index is then narrowed to a single
                            // byte, so any value above 255 loses its high bits.
                            subBlock.Data = (customIdentificationSegment.CustomInformationIndexes.Count).ToByteArrayBigEndian();
                            segmentBlock.AddSubBlock(subBlock);

                            subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                            subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["CUSTOM_IDENT_SEGMENT_INFO_DATA"].TagValue;
                            subBlock.Data = customIdentificationSegment.CustomInformationIndexes.Select(b => (byte)b).ToArray();
                            segmentBlock.AddSubBlock(subBlock);
                        }
                    }

                    else if (segment is EDataIdentificationSegment eDataIdentificationSegment)
                    {
                        // This branch is reached only for a segment that is not a
                        // CustomIdentificationSegment. The else-if chain writes the tags of at
                        // most one of the EData, subdivided and LEGIC access types, whichever
                        // matches first.
                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["EDATA_IDENT_SEGMENT_CUSTOMER_NR"].TagValue;
                        // The customer number is copied into a new list, so the pad byte added
                        // next does not change the segment's own CustomerNumber.
                        var data = new List<byte>((eDataIdentificationSegment.CustomerNumber));
                        // One 0x00 byte is appended after the customer number, and the reader
                        // removes it by keeping only the first three bytes.
                        data.Add(0x00);
                        subBlock.Data = data.ToArray();
                        segmentBlock.AddSubBlock(subBlock);
                    }
                    else if (segment is SubDividedSegment subDividedSegment)
                    {
                        // All parts share this one block. The reader's SUB_DIVIDED_SEGMENT case
                        // appends them to SegmentParts, creating that list if it is null.
                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["SUB_DIVIDED_SEGMENT"].TagValue;
                        // Every part is written as a TYPE, OFFSET, LENGTH triple inside a single
                        // SUB_DIVIDED_SEGMENT block. SegmentParts must not be null here.
                        foreach (var segmentPart in subDividedSegment.SegmentParts)
                        {
                            // CreateSegmentPartBlock adds three tags per part to subBlock, so two
                            // parts give six children in TYPE, OFFSET, LENGTH, TYPE, OFFSET,
                            // LENGTH order.
                            CreateSegmentPartBlock(subBlock, segmentPart);
                        }

                        segmentBlock.AddSubBlock(subBlock);
                    }
                    else if (segment is LegicAccessSegment legicAccessSegment)
                    {
                        // LEGIC access segments write five tags: the two lengths as big-endian
                        // values, the raw ID number, and the two one-byte fields with their
                        // leading 0x00.
                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["LEGIC_ACCESS_SEGMENT_R_O_LENGTH_ID_UD"].TagValue;
                        subBlock.Data = legicAccessSegment.ReadOnlyLengthIdUd.ToByteArrayBigEndian();
                        segmentBlock.AddSubBlock(subBlock);

                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["LEGIC_ACCESS_SEGMENT_W_PROT_KEY_LENGTH"].TagValue;
                        subBlock.Data = legicAccessSegment.WriteProtectionKeyLength.ToByteArrayBigEndian();
                        segmentBlock.AddSubBlock(subBlock);

                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["LEGIC_ACCESS_SEGMENT_ID_NUMBER"].TagValue;
                        subBlock.Data = legicAccessSegment.IdNumber.ToArray();
                        segmentBlock.AddSubBlock(subBlock);

                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["LEGIC_ACCESS_SEGMENT_MEDIA_VERSION"].TagValue;
                        subBlock.Data = new byte[] { 0x00, legicAccessSegment.MediaVersion };
                        segmentBlock.AddSubBlock(subBlock);

                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["LEGIC_ACCESS_SEGMENT_TMPF"].TagValue;
                        subBlock.Data = new byte[] { 0x00, legicAccessSegment.Tmpf };
                        segmentBlock.AddSubBlock(subBlock);
                    }
                    // This test stands outside the else-if chain. The CRC tags are therefore added
                    // after whatever type-specific tags were written, for every segment deriving
                    // from DataAndLegicAccessBaseSegmentType.
                    if (segment is DataAndLegicAccessBaseSegmentType dataAndAccessSegmentType)
                    {
                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["DATA_AND_ACCESS_SEGMENT_CRC_TYPE"].TagValue;
                        // Both CRC enums are narrowed to one byte behind a 0x00, and the reader
                        // casts them back from Data[1].
                        subBlock.Data = new byte[] { 0x00, (byte)dataAndAccessSegmentType.CrcType };
                        segmentBlock.AddSubBlock(subBlock);

                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["DATA_AND_ACCESS_SEGMENT_CRC_FLAGS"].TagValue;
                        subBlock.Data = new byte[] { 0x00, (byte)dataAndAccessSegmentType.CrcFlagsPrime };
                        segmentBlock.AddSubBlock(subBlock);

                        subBlock = new Block(TagInfo.InstanceLegicCardConfiguration);
                        subBlock.TagValue = TagInfo.InstanceLegicCardConfiguration["DATA_AND_ACCESS_SEGMENT_CRC_ADR"].TagValue;
                        // The CRC address is written through ToByteArrayBigEndian and read back
                        // with ToUInt16BigEndian.
                        subBlock.Data = dataAndAccessSegmentType.CrcAdress.ToByteArrayBigEndian();
                        segmentBlock.AddSubBlock(subBlock);
                    }
                }
            }
        }
        /// <summary>
        /// Writes one part of a subdivided segment as three sibling tags under the given block.
        /// TYPE comes first because the reader creates a new part when it sees that tag.
        /// </summary>
        private static void CreateSegmentPartBlock(Block segmentPartBlock, SegmentPart segmentPart)
        {
            // Each part adds three sibling tags to segmentPartBlock rather than a block of its
            // own. Part boundaries therefore exist only through the position of each TYPE tag.
            var block = new Block(TagInfo.InstanceLegicCardConfiguration);
            block.TagValue = TagInfo.InstanceLegicCardConfiguration["SUB_DIVIDED_SEGMENT_PART_TYPE"].TagValue;
            SubDividedSegmentPartType type = segmentPart.SubDividedSegmentPartType;
            // The part type is narrowed to one byte at index 1, the position ToSegmentPart reads.
            block.Data = new byte[] { 0x00, (byte)type };
            segmentPartBlock.AddSubBlock(block);

            block = new Block(TagInfo.InstanceLegicCardConfiguration);
            block.TagValue = TagInfo.InstanceLegicCardConfiguration["SUB_DIVIDED_SEGMENT_PART_OFFSET"].TagValue;
            // ToSegmentPart decodes Offset with ToUInt16BigEndian and Length with
            // ToUInt32BigEndian, so the output of these two calls has to match the widths those
            // readers expect.
            block.Data = segmentPart.Offset.ToByteArrayBigEndian();
            segmentPartBlock.AddSubBlock(block);

            block = new Block(TagInfo.InstanceLegicCardConfiguration);
            block.TagValue = TagInfo.InstanceLegicCardConfiguration["SUB_DIVIDED_SEGMENT_PART_LENGTH"].TagValue;
            block.Data = segmentPart.Length.ToByteArrayBigEndian();
            segmentPartBlock.AddSubBlock(block);
        }
        /// <summary>
        /// Rebuilds the segment parts from a flat run of sub-tags, where each TYPE tag starts a new
        /// part. An OFFSET or LENGTH tag seen before any TYPE tag is ignored, and a block with no
        /// sub-blocks adds nothing.
        /// </summary>
        private static void ToSegmentPart(List<SegmentPart> segmentParts, Block subLevelBlock)
        {
            // currentSegmentPart is local to one call, so a part never continues across separate
            // SUB_DIVIDED_SEGMENT blocks; the first TYPE tag in each block starts a fresh part.
            SegmentPart currentSegmentPart = null;
            if (subLevelBlock.SubBlocks != null)
            {
                foreach (var subBlock in subLevelBlock.SubBlocks)
                {
                    switch (subBlock.TagIdentifier)
                    {
                        case "SUB_DIVIDED_SEGMENT_PART_TYPE":
                            // The type is cast from byte 1 with no range check. The new part is
                            // added to the list at once, so the OFFSET and LENGTH tags that follow
                            // update an object already in segmentParts.
                            SubDividedSegmentPartType type = (SubDividedSegmentPartType)subBlock.Data[1];
                            currentSegmentPart = new SegmentPart();
                            currentSegmentPart.SubDividedSegmentPartType = type;
                            segmentParts.Add(currentSegmentPart);
                            break;
                        case "SUB_DIVIDED_SEGMENT_PART_OFFSET":
                            // A second OFFSET tag for the same part overwrites the first, so the
                            // last value seen wins.
                            if (currentSegmentPart == null)
                                break;
                            currentSegmentPart.Offset = subBlock.Data.ToUInt16BigEndian();
                            break;
                        case "SUB_DIVIDED_SEGMENT_PART_LENGTH":
                            // LENGTH follows the same last-wins rule, applied to whichever part
                            // the latest TYPE tag created.
                            if (currentSegmentPart != null)
                                currentSegmentPart.Length = subBlock.Data.ToUInt32BigEndian();
                            break;
                    }
                }
            }
        }

        #endregion
    }
}

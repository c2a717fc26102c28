/*
 * Reads the data of one LEGIC segment from a transponder and returns it as a list of bytes. It
 * does this through a chain of reader commands, each queued only after the previous reply has been
 * checked in AnalyzeCommandData. The order is: select the transponder, search for the segment, get
 * the segment info, optionally select a user key, then run one or more reads of at most 200 bytes
 * each. The segment info reply fixes the end of the read range and the read count, which are held
 * in private fields, and each read's address and length come from the read counter. A status or
 * unexpected state at any step returns Error, and success is reported once the last read's data
 * has been appended.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{

    /// <summary>
    /// Every constructor chains, directly or through another overload, to the one taking both
    /// dataLength and userKey, and fills in defaults for whatever it omits.
    /// </summary>
    public class ReadTask : Task<List<Byte>>
    {
        /// <summary>
        /// Stamp length (prime) that callers put into a segment search whose stamp length they do
        /// not take from the search string.
        /// </summary>
        public const Int32 SearchSegmentLength = 0;

        /// <summary>
        /// The overloads that take a Transponder derive this from its effective UID through
        /// SearchTxpCommand.GetAppropriateTxpRfStandard; here it is used only to select the
        /// transponder.
        /// </summary>
        public TxpRfStandard TxpRfStandard { get; private set; }
        public UID UID { get; private set; }
        /// <summary>
        /// Passed to SearchSegmentCommand; overloads that don't take it use 1.
        /// </summary>
        public Int32 SearchNumber { get; private set; }
        public LegicSegmentType SegmentType { get; private set; }
        /// <summary>
        /// Overloads that take a search string build this with SearchStringLength and
        /// StampLengthPrime both set to the string's byte count; the others pass the caller's
        /// instance or an empty one.
        /// </summary>
        public StandardSegmentData StandardSegmentData { get; private set; }
        /// <summary>
        /// Passed unchanged, together with CrcFlagsPrime and CrcAdrHighLow, to every ReadCommand;
        /// it also shortens the read range when DataLength is not given.
        /// </summary>
        public CrcType CrcType { get; private set; }
        public CrcFlagsPrime CrcFlagsPrime { get; private set; }
        public UInt16 CrcAdrHighLow { get; private set; }
        /// <summary>
        /// Start address of the first read; each later read address is this plus 200 times the
        /// number of reads before it, and the read count is computed from the length remaining
        /// after it.
        /// </summary>
        public UInt16 AdrHighLow { get; private set; }
        /// <summary>
        /// When set, this becomes the end of the read range, not a byte count from AdrHighLow, and
        /// the CRC reduction is skipped.
        /// </summary>
        public UInt16? DataLength { get; private set; }
        /// <summary>
        /// When set, a SelectUserKeyCommand is sent after the segment info, and the first read
        /// waits for its Ok reply.
        /// </summary>
        public UInt16? UserKey { get; private set; }
        /// <summary>
        /// Taken from the GetTxpInfoCommand reply; it stays null until that reply arrives.
        /// </summary>
        public SegmentInfo SegmentInfo { get; private set; }

        /// <summary>
        /// End of the read range in segment bytes, set once from the segment info reply; every read
        /// address and length is measured against it.
        /// </summary>
        private Int32 _TotalSegmentLength;
        private Int32 _AmountOfReadCommands;
        /// <summary>
        /// One-based index of the current read: set to 1 before the first read and incremented just
        /// before each later read is queued.
        /// </summary>
        private Int32 _CurrentReadCommand;
        /// <summary>
        /// Address of the current read. For example, AdrHighLow 100 and the third read give 100 + 2
        /// * 200 = 500.
        /// </summary>
        private UInt16 CurrentAdrHighLowWithOffset => (UInt16)(AdrHighLow + CurrentAdrHighLow);
        /// <summary>
        /// Bytes left from the current address up to _TotalSegmentLength, capped at 200. With a
        /// total of 450 and offset 0, the third read at address 400 gets 50.
        /// </summary>
        private UInt16 CurrentDataLengthWithoutOffset => (UInt16)((_TotalSegmentLength - CurrentAdrHighLowWithOffset) < 200 ? _TotalSegmentLength - CurrentAdrHighLowWithOffset : 200);
        private UInt16 CurrentAdrHighLow => (UInt16)((_CurrentReadCommand - 1) * 200);
        private UInt16 CurrentDataLength => (UInt16)((_TotalSegmentLength - CurrentAdrHighLow) < 200 ? _TotalSegmentLength - CurrentAdrHighLow : 200);

        /// <summary>
        /// Defaults shared by the shorter overloads: search number 1, a CommonData segment, empty
        /// StandardSegmentData, CrcType.None with Crc16 flags, and CRC address and start address
        /// both 0.
        /// </summary>
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.CommonData, new StandardSegmentData(), CrcType.None, CrcFlagsPrime.Crc16, 0, 0) { }
        public ReadTask(TxpRfStandard txpRfStandard, UID uid) : this(txpRfStandard, uid, 1, LegicSegmentType.CommonData, new StandardSegmentData(), CrcType.None, CrcFlagsPrime.Crc16, 0, 0) { }
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, Int32 searchNumber) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), searchNumber, LegicSegmentType.CommonData, new StandardSegmentData(), CrcType.None, CrcFlagsPrime.Crc16, 0, 0) { }
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, StandardSegmentData standardSegmentData) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.CommonData, standardSegmentData, CrcType.None, CrcFlagsPrime.Crc16, 0, 0) { }
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, List<Byte> searchString) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.CommonData, new StandardSegmentData { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString }, CrcType.None, CrcFlagsPrime.Crc16, 0, 0) { }
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, List<Byte> searchString, UInt16 adrHighLow) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.CommonData, new StandardSegmentData { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString }, CrcType.None, CrcFlagsPrime.Crc16, 0, adrHighLow) { }
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, List<Byte> searchString, CrcType crcType, CrcFlagsPrime crcFlagsPrime, UInt16 crcAdrHighLow) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.CommonData, new StandardSegmentData { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString }, crcType, crcFlagsPrime, crcAdrHighLow, 0) { }
        /// <summary>
        /// A plain UInt16 in the last position binds to the adrHighLow overload below rather than
        /// this one, because an exact match beats the conversion to UInt16?. To reach userKey, pass
        /// a UInt16? value or null. The start address here is 0.
        /// </summary>
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, List<Byte> searchString, CrcType crcType, CrcFlagsPrime crcFlagsPrime, UInt16 crcAdrHighLow, UInt16? userKey) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.CommonData, new StandardSegmentData { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString }, crcType, crcFlagsPrime, crcAdrHighLow, 0, null, userKey) { }
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, List<Byte> searchString, CrcType crcType, CrcFlagsPrime crcFlagsPrime, UInt16 crcAdrHighLow, UInt16 adrHighLow) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.CommonData, new StandardSegmentData { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString }, crcType, crcFlagsPrime, crcAdrHighLow, adrHighLow) { }
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, List<Byte> searchString, CrcType crcType, CrcFlagsPrime crcFlagsPrime, UInt16 crcAdrHighLow, UInt16 adrHighLow, UInt16? dataLength) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.CommonData, new StandardSegmentData { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString }, crcType, crcFlagsPrime, crcAdrHighLow, adrHighLow, dataLength) { }
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, List<Byte> searchString, CrcType crcType, CrcFlagsPrime crcFlagsPrime, UInt16 crcAdrHighLow, UInt16 adrHighLow, UInt16? dataLength, UInt16? userKey) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.CommonData, new StandardSegmentData { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString }, crcType, crcFlagsPrime, crcAdrHighLow, adrHighLow, dataLength, userKey) { }
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, LegicSegmentType segmentType, StandardSegmentData standardSegmentData, CrcType crcType, CrcFlagsPrime crcFlagsPrime, UInt16 crcAdrHighLow, UInt16 adrHighLow, UInt16? dataLength, UInt16? userKey) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, segmentType, standardSegmentData, crcType, crcFlagsPrime, crcAdrHighLow, adrHighLow, dataLength, userKey) { }
        public ReadTask(TxpRfStandard txpRfStandard, UID uid, Int32 searchNumber) : this(txpRfStandard, uid, searchNumber, LegicSegmentType.CommonData, new StandardSegmentData(), CrcType.None, CrcFlagsPrime.Crc16, 0, 0) { }
        public ReadTask(TxpRfStandard txpRfStandard, UID uid, List<Byte> searchString) : this(txpRfStandard, uid, 1, LegicSegmentType.CommonData, new StandardSegmentData { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString }, CrcType.None, CrcFlagsPrime.Crc16, 0, 0) { }
        public ReadTask(TxpRfStandard txpRfStandard, UID uid, StandardSegmentData standardSegmentData) : this(txpRfStandard, uid, 1, LegicSegmentType.CommonData, standardSegmentData, CrcType.None, CrcFlagsPrime.Crc16, 0, 0) { }
        public ReadTask(TxpRfStandard txpRfStandard, UID uid, List<Byte> searchString, UInt16 adrHighLow) : this(txpRfStandard, uid, 1, LegicSegmentType.CommonData, new StandardSegmentData { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString }, CrcType.None, CrcFlagsPrime.Crc16, 0, adrHighLow) { }
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, Int32 searchNumber, LegicSegmentType segmentType, StandardSegmentData standardSegmentData, CrcType crcType, CrcFlagsPrime crcFlagsPrime, UInt16 crcAdrHighLow, UInt16 adrHighLow) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), searchNumber, segmentType, standardSegmentData, crcType, crcFlagsPrime, crcAdrHighLow, adrHighLow) { }
        public ReadTask(Symelor.Garlenor.DTO.Transponder transponder, Int32 searchNumber, LegicSegmentType segmentType, List<Byte> searchString, CrcType crcType, CrcFlagsPrime crcFlagsPrime, UInt16 crcAdrHighLow, UInt16 adrHighLow) : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), searchNumber, segmentType, new StandardSegmentData { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString }, crcType, crcFlagsPrime, crcAdrHighLow, adrHighLow) { }
        /// <summary>
        /// Leaves DataLength null, so the read range ends at the segment's own length less any CRC
        /// reduction.
        /// </summary>
        public ReadTask(TxpRfStandard txpRfStandard, UID uid, Int32 searchNumber, LegicSegmentType segmentType, StandardSegmentData standardSegmentData, CrcType crcType, CrcFlagsPrime crcFlagsPrime, UInt16 crcAdrHighLow, UInt16 adrHighLow) : this(txpRfStandard, uid, searchNumber, segmentType, standardSegmentData, crcType, crcFlagsPrime, crcAdrHighLow, adrHighLow, null) { }
        /// <summary>
        /// Leaves UserKey null, so no user key is selected before reading.
        /// </summary>
        public ReadTask(TxpRfStandard txpRfStandard, UID uid, Int32 searchNumber, LegicSegmentType segmentType, StandardSegmentData standardSegmentData, CrcType crcType, CrcFlagsPrime crcFlagsPrime, UInt16 crcAdrHighLow, UInt16 adrHighLow, UInt16? dataLength) : this(txpRfStandard, uid, searchNumber, segmentType, standardSegmentData, crcType, crcFlagsPrime, crcAdrHighLow, adrHighLow, dataLength, null) { }
        public ReadTask(TxpRfStandard txpRfStandard, UID uid, Int32 searchNumber, LegicSegmentType segmentType, StandardSegmentData standardSegmentData, CrcType crcType, CrcFlagsPrime crcFlagsPrime, UInt16 crcAdrHighLow, UInt16 adrHighLow, UInt16? dataLength, UInt16? userKey)
        {
            TxpRfStandard = txpRfStandard;
            UID = uid;
            SearchNumber = searchNumber;
            SegmentType = segmentType;
            StandardSegmentData = standardSegmentData;
            CrcType = crcType;
            CrcFlagsPrime = crcFlagsPrime;
            CrcAdrHighLow = crcAdrHighLow;
            AdrHighLow = adrHighLow;
            DataLength = dataLength;
            UserKey = userKey;
            // Only the select command is queued here; each later command is queued in
            // AnalyzeCommandData once the previous reply passes its checks, which fixes the order
            // of steps.
            AddCommand(new SelectTxpCommand(TxpRfStandard, UID));
        }

        /// <summary>
        /// Called with each executed command; the branch for that command type checks its reply and
        /// queues the next step. Branches that queue a command fall through to the base
        /// implementation, and only the final read returns success directly.
        /// </summary>
        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SelectTxpCommand)
            {
                var command = executedCommand as SelectTxpCommand;
                // A non-null Status marks the command as failed; the same check opens every branch
                // below.
                if (command.Status != null)
                {
                    return AnalyzeFeedback.Error;
                }
                else if (command.Result.TxpState == TxpState.Available)
                {
                    // The transponder answered as available, so the segment is searched with the
                    // configured number, type and search data.
                    AddCommand(new SearchSegmentCommand(SearchNumber, SegmentType, StandardSegmentData));
                }
                else
                {
                    return AnalyzeFeedback.Error;
                }
            }
            else if (executedCommand is SearchSegmentCommand)
            {
                var command = executedCommand as SearchSegmentCommand;
                if (command.Status != null)
                {
                    return AnalyzeFeedback.Error;
                }
                else if ((command.Result.SegmentType == LegicSegmentType.CommonData || command.Result.SegmentType == LegicSegmentType.KeyedReadProtection) && (command.Result.SegmentState == SegmentState.Ok || command.Result.SegmentState == SegmentState.OkReadOnly))
                {
                    // Only CommonData or KeyedReadProtection segments in an Ok or OkReadOnly state
                    // are read; any other type or state fails the task.
                    AddCommand(new GetTxpInfoCommand(InfoType.SegmentInfo));
                }
                else
                {
                    return AnalyzeFeedback.Error;
                }
            }
            else if (executedCommand is GetTxpInfoCommand)
            {
                var command = executedCommand as GetTxpInfoCommand;
                if (command.Status != null)
                {
                    return AnalyzeFeedback.Error;
                }
                else if (command.Result.GetTxpInfoState == GetTxpInfoState.Ok && command.Result.TxpInfo is SegmentInfo)
                {
                    SegmentInfo = command.Result.TxpInfo as SegmentInfo;
                    _TotalSegmentLength = SegmentInfo.DataLength;
                    // An explicit DataLength overrides both the segment length and the CRC
                    // reduction. For example, AdrHighLow 100 with DataLength 150 reads 50 bytes.
                    if (DataLength.HasValue)
                    {
                        _TotalSegmentLength = DataLength.Value;
                    }
                    else if (CrcType == CrcType.StoreFlag)
                    {
                        _TotalSegmentLength -= 2;
                    }
                    else if (CrcType == CrcType.Sum16Bit)
                    {
                        _TotalSegmentLength -= 1;
                    }
                    // Number of 200-byte chunks after the offset, rounded up. For example, 450
                    // bytes from offset 0 give 2.25, which becomes 3 reads of 200, 200 and 50 bytes.
                    Double amountOfReadCommands = (double)(_TotalSegmentLength - AdrHighLow) / 200;
                    Int32 amountWhole = (Int32)amountOfReadCommands;
                    // The truncated whole part detects any fraction, which adds one more read; an
                    // exact multiple such as 400 bytes gives exactly 2 reads.
                    _AmountOfReadCommands = amountOfReadCommands > amountWhole ?
                        (Int32)(amountOfReadCommands + 1) :
                        (Int32)amountOfReadCommands;
                    // Must be reset before the first read is queued, because the read address and
                    // length properties are derived from it.
                    _CurrentReadCommand = 1;

                    // With a user key, the first read waits for the key selection reply; otherwise
                    // it is queued at once.
                    if (UserKey.HasValue)
                    {
                        AddCommand(new SelectUserKeyCommand(UserKey.Value));
                    }
                    else
                    {
                        AddReadCommand();
                    }
                }
                else
                {
                    return AnalyzeFeedback.Error;
                }
            }
            else if (executedCommand is SelectUserKeyCommand)
            {
                var command = executedCommand as SelectUserKeyCommand;
                if (command.Status != null)
                {
                    return AnalyzeFeedback.Error;
                }
                else if (command.Result == SelectUserKeyState.Ok)
                {
                    // The key was accepted, so the first read starts with the counter already at
                    // 1.
                    AddReadCommand();
                }
                else
                {
                    return AnalyzeFeedback.Error;
                }
            }
            else if (executedCommand is ReadCommand)
            {
                var command = executedCommand as ReadCommand;
                if (command.Status != null)
                {
                    return AnalyzeFeedback.Error;
                }
                else if (command.Result.ReadState == ReadState.Ok)
                {
                    // Created on the first successful read, so the result stays null if the task
                    // fails before any data arrives.
                    if (TaskResultValue == null)
                        TaskResultValue = new List<Byte>();

                    // Chunks are appended in read order, so the result is the contiguous range
                    // from AdrHighLow up to _TotalSegmentLength.
                    TaskResultValue.AddRange(command.Result.Data);
                    // After the last planned read the task is done; otherwise the counter advances
                    // and the next chunk is queued.
                    if (_CurrentReadCommand == _AmountOfReadCommands)
                    {
                        return AnalyzeFeedback.AllCommandExecutedSuccessful;
                    }

                    _CurrentReadCommand++;
                    // With AdrHighLow 100 and a total of 450 there are 2 reads: the first reads
                    // 200 bytes at 100, and this call then reads 150 bytes at 300.
                    AddCommand(new ReadCommand(CrcType, CrcFlagsPrime, CrcAdrHighLow, CurrentAdrHighLowWithOffset, CurrentDataLengthWithoutOffset));
                }
                else
                {
                    return AnalyzeFeedback.Error;
                }
            }

            // Commands not handled above, and branches that queued a further command, are left to
            // the base implementation.
            return base.AnalyzeCommandData(executedCommand);
        }

        /// <summary>
        /// Queues the first read at AdrHighLow, since the counter is 1, with a length of the bytes
        /// up to _TotalSegmentLength capped at 200; it is called from both the segment info branch
        /// and the user key branch.
        /// </summary>
        private void AddReadCommand()
        {
            AddCommand(new ReadCommand(CrcType, CrcFlagsPrime, CrcAdrHighLow, CurrentAdrHighLowWithOffset, (UInt16)(_TotalSegmentLength - AdrHighLow <= 200 ? _TotalSegmentLength - AdrHighLow : 200)));
        }
    }
}

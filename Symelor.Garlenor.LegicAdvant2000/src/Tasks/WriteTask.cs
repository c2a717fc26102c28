using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    /// <summary>
    /// Task that selects a transponder, finds a segment, optionally selects a user key, and then
    /// writes Data to it in pieces of at most 200 bytes. Each command result is handled in
    /// AnalyzeCommandData, which queues the next command. TaskResultValue keeps the state of the
    /// last write that was analysed.
    /// </summary>
    public class WriteTask : Task<WriteState>
    {
        /// <summary>
        /// Total number of WriteCommands needed for Data. It is set only after the segment search
        /// succeeds.
        /// </summary>
        private int _AmountOfWriteCommands;
        /// <summary>
        /// 1-based index of the WriteCommand now in flight. It sets both the card address and the
        /// data range of the current piece.
        /// </summary>
        private int _CurrentWriteCommand;

        private ushort CurrentAdrHighLow
        {
            // Byte offset of the current piece inside Data. _CurrentWriteCommand is 1-based, so
            // the first piece starts at 0. Example: the third command gives (3 - 1) * 200 = 400.
            // The cast to ushort wraps for offsets above 65535, so Data above about 64 KB would
            // wrap to low addresses.
            get { return (ushort) ((_CurrentWriteCommand - 1)*200); }
        }

        private ushort CurrentAdrHighLowWithOffset
        {
            // Address sent to the card: the caller's start address plus the offset of the current
            // piece. Example: AdrHighLow 16 with the second piece gives 16 + 200 = 216. The sum is
            // cast to ushort and wraps silently on overflow.
            get { return (ushort) (AdrHighLow + CurrentAdrHighLow); }
        }

        private List<byte> CurrentDataSection
        {
            // Returns the next piece of up to 200 bytes, starting at CurrentAdrHighLow. The last
            // piece holds only the bytes that remain. Example: with 450 bytes and the third
            // command, 50 bytes remain, so the range is 400..449. GetRange copies the items into a
            // new list, so the command does not share storage with Data.
            get
            {
                if (Data.Count - CurrentAdrHighLow >= 200)
                    return Data.GetRange(CurrentAdrHighLow, 200);

                return Data.GetRange(CurrentAdrHighLow, Data.Count - CurrentAdrHighLow);
            }
        }

        public TxpRfStandard TxpRfStandard { get; private set; }
        public UID UID { get; private set; }
        public int SearchNumber { get; private set; }
        public LegicSegmentType SegmentType { get; private set; }
        public StandardSegmentData StandardSegmentData { get; private set; }
        public CrcType CrcType { get; private set; }
        public ushort CrcAdrHighLow { get; private set; }
        public ushort AdrHighLow { get; private set; }
        public List<byte> Data { get; private set; }
        public ushort? UserKey { get; private set; }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: None
        /// Data for CRC: None
        /// Effective adresses for written data: segmentOffset
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="data"></param>
        public WriteTask(Transponder transponder, List<byte> data)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(),
                1, LegicSegmentType.Standard, new StandardSegmentData(), CrcType.NoCrc, 0, 0, data)
        {
        }

        /// <summary>
        /// Transponder addressing: protocol + uid
        /// Segment addressing: None
        /// Data for CRC: None
        /// Effective adresses for written data: segmentOffset
        /// 
        /// </summary>
        /// <param name="txpRfStandard"></param>
        /// <param name="uid"></param>
        /// <param name="data"></param>
        public WriteTask(TxpRfStandard txpRfStandard, UID uid, List<byte> data)
            : this(txpRfStandard, uid,
                1, LegicSegmentType.Standard, new StandardSegmentData(), CrcType.NoCrc, 0, 0, data)
        {
        }

        /// <summary>
        /// Transponder addressing: protocol + uid
        /// Segment addressing: searchstring
        /// Data for CRC: None
        /// Effective adresses for written data: segmentOffset + adrHighLow
        /// 
        /// </summary>
        /// <param name="txpRfStandard"></param>
        /// <param name="uid"></param>
        /// <param name="searchString"></param>
        /// <param name="data"></param>
        /// <param name="adrHighLow"></param>
        public WriteTask(TxpRfStandard txpRfStandard, UID uid, List<byte> searchString, List<byte> data, ushort adrHighLow)
            : this(txpRfStandard, uid,
                1, LegicSegmentType.Standard,
                new StandardSegmentData() {SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString},
                CrcType.NoCrc, 0, adrHighLow, data)
        {
        }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: searchnumber
        /// Data for CRC: None
        /// Effective adresses for written data: segmentOffset
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="searchNumber"></param>
        /// <param name="data"></param>
        public WriteTask(Transponder transponder, int searchNumber, List<byte> data)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(),
                searchNumber, LegicSegmentType.Standard, new StandardSegmentData(), CrcType.NoCrc, 0, 0, data)
        {
        }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: standardSegmentData
        /// Data for CRC: None
        /// Effective adresses for written data: segmentOffset
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="standardSegmentData"></param>
        /// <param name="data"></param>
        public WriteTask(Transponder transponder, StandardSegmentData standardSegmentData, List<byte> data)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(),
                1, LegicSegmentType.Standard, standardSegmentData, CrcType.NoCrc, 0, 0, data)
        {
        }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: searchstring
        /// Data for CRC: None
        /// Effective adresses for written data: segmentOffset
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="data"></param>
        /// <param name="searchString"></param>
        public WriteTask(Transponder transponder, List<byte> searchString, List<byte> data)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(),
                1, LegicSegmentType.Standard,
                new StandardSegmentData() {SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString},
                CrcType.NoCrc, 0, 0, data)
        {
        }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: searchstring
        /// Data for CRC: crcType + crcAdrHighLow
        /// Effective adresses for written data: segmentOffset
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="searchString"></param>
        /// <param name="data"></param>
        /// <param name="crcType"></param>
        /// <param name="crcAdrHighLow"></param>
        public WriteTask(Transponder transponder, List<byte> searchString, List<byte> data, CrcType crcType,
                         ushort crcAdrHighLow)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(),
                1, LegicSegmentType.Standard,
                new StandardSegmentData() {SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString},
                crcType, crcAdrHighLow, 0, data)
        {
        }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: searchstring
        /// Data for CRC: crcType + crcAdrHighLow
        /// Effective adresses for written data: segmentOffset
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="searchString"></param>
        /// <param name="data"></param>
        /// <param name="crcType"></param>
        /// <param name="crcAdrHighLow"></param>
        /// <param name="userKey"></param>
        public WriteTask(Transponder transponder, List<byte> searchString, List<byte> data, CrcType crcType,
                         ushort crcAdrHighLow, ushort? userKey)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(),
                1, LegicSegmentType.Standard,
                new StandardSegmentData() {SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString},
                crcType, crcAdrHighLow, 0, data, userKey)
        {
        }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: searchstring
        /// Data for CRC: None
        /// Effective adresses for written data: segmentOffset + adrHighLow
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="searchString"></param>
        /// <param name="data"></param>
        /// <param name="adrHighLow"></param>
        public WriteTask(Transponder transponder, List<byte> searchString, List<byte> data, ushort adrHighLow)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(),
                1, LegicSegmentType.Standard,
                new StandardSegmentData() {SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString},
                CrcType.NoCrc, 0, adrHighLow, data)
        {
        }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: searchstring
        /// Data for CRC: None
        /// Effective adresses for written data: segmentOffset + adrHighLow
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="searchString"></param>
        /// <param name="data"></param>
        /// <param name="adrHighLow"></param>
        /// <param name="userKey"></param>
        public WriteTask(Transponder transponder, List<byte> searchString, List<byte> data, ushort adrHighLow, ushort? userKey)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(),
                1, LegicSegmentType.Standard,
                new StandardSegmentData() {SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString},
                CrcType.NoCrc, 0, adrHighLow, data, userKey)
        {
        }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: searchstring
        /// Data for CRC: crcType + crcAdrHighLow
        /// Effective adresses for written data: segmentOffset + adrHighLow
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="searchString"></param>
        /// <param name="data"></param>
        /// <param name="adrHighLow"></param>
        /// <param name="crcType"></param>
        /// <param name="crcAdrHighLow"></param>
        public WriteTask(Transponder transponder, List<byte> searchString, List<byte> data, ushort adrHighLow, CrcType crcType,
                         ushort crcAdrHighLow)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(),
                1, LegicSegmentType.Standard,
                new StandardSegmentData() {SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString},
                crcType, crcAdrHighLow, adrHighLow, data)
        {
        }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: searchstring
        /// Data for CRC: crcType + crcAdrHighLow
        /// Effective adresses for written data: segmentOffset + adrHighLow
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="searchString"></param>
        /// <param name="data"></param>
        /// <param name="adrHighLow"></param>
        /// <param name="crcType"></param>
        /// <param name="crcAdrHighLow"></param>
        /// <param name="userKey"></param>
        public WriteTask(Transponder transponder, List<byte> searchString, List<byte> data, ushort adrHighLow, CrcType crcType,
                         ushort crcAdrHighLow, ushort? userKey)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(),
                1, LegicSegmentType.Standard,
                new StandardSegmentData() {SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString},
                crcType, crcAdrHighLow, adrHighLow, data, userKey)
        {
        }

        /// <summary>
        /// Transponder addressing: protocol + uid
        /// Segment addressing: searchnumber
        /// Data for CRC: None
        /// Effective adresses for written data: segmentOffset
        /// 
        /// </summary>
        /// <param name="txpRfStandard"></param>
        /// <param name="uid"></param>
        /// <param name="searchNumber"></param>
        /// <param name="data"></param>
        public WriteTask(TxpRfStandard txpRfStandard, UID uid, int searchNumber, List<byte> data)
            : this(txpRfStandard, uid, searchNumber, LegicSegmentType.Standard, new StandardSegmentData(), CrcType.NoCrc, 0, 0, data)
        {
        }

        /// <summary>
        /// Transponder addressing: protocol + uid
        /// Segment addressing: maskkeycheck
        /// Effective adresses for written data: segmentOffset
        /// 
        /// </summary>
        /// <param name="txpRfStandard"></param>
        /// <param name="uid"></param>
        /// <param name="standardSegmentData"></param>
        /// <param name="data"></param>
        public WriteTask(TxpRfStandard txpRfStandard, UID uid, StandardSegmentData standardSegmentData, List<byte> data)
            : this(txpRfStandard, uid,
                1, LegicSegmentType.Standard, standardSegmentData, CrcType.NoCrc, 0, 0, data)
        {
        }

        /// <summary>
        /// Transponder addressing: protocol + uid
        /// Segment addressing: searchstring
        /// Effective adresses for written data: segmentOffset
        /// 
        /// </summary>
        /// <param name="txpRfStandard"></param>
        /// <param name="uid"></param>
        /// <param name="searchString"></param>
        /// <param name="data"></param>
        public WriteTask(TxpRfStandard txpRfStandard, UID uid, List<byte> searchString, List<byte> data)
            : this(txpRfStandard, uid,
                1, LegicSegmentType.Standard,
                new StandardSegmentData() {SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString},
                CrcType.NoCrc, 0, 0, data)
        {
        }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: searchnumber
        /// Data for CRC: crcType + crcAdrHighLow
        /// Effective adresses for written data: segmentOffset + adrHighLow
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="searchNumber"></param>
        /// <param name="segmentType"></param>
        /// <param name="standardSegmentData"></param>
        /// <param name="crcType"></param>
        /// <param name="crcAdrHighLow"></param>
        /// <param name="adrHighLow"></param>
        /// <param name="data"></param>
        public WriteTask(Transponder transponder, int searchNumber, LegicSegmentType segmentType, StandardSegmentData standardSegmentData,
                         CrcType crcType, ushort crcAdrHighLow, ushort adrHighLow, List<byte> data)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), searchNumber,
                segmentType, standardSegmentData, crcType, crcAdrHighLow, adrHighLow, data)
        {
        }

        /// <summary>
        /// Transponder addressing: uid
        /// Segment addressing: searchnumber
        /// Data for CRC: crcType + crcAdrHighLow
        /// Effective adresses for written data: segmentOffset + adrHighLow
        /// 
        /// </summary>
        /// <param name="transponder"></param>
        /// <param name="searchNumber"></param>
        /// <param name="segmentType"></param>
        /// <param name="searchString"></param>
        /// <param name="crcType"></param>
        /// <param name="crcAdrHighLow"></param>
        /// <param name="adrHighLow"></param>
        /// <param name="data"></param>
        public WriteTask(Transponder transponder, int searchNumber, LegicSegmentType segmentType, List<byte> searchString,
                         CrcType crcType, ushort crcAdrHighLow, ushort adrHighLow, List<byte> data)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), searchNumber,
                segmentType, new StandardSegmentData() {SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString},
                crcType, crcAdrHighLow, adrHighLow, data)
        {
        }

        /// <summary>
        /// Transponder addressing: protocol + uid
        /// Segment addressing: searchnumber
        /// Data for CRC: crcType + crcAdrHighLow
        /// Effective adresses for written data: segmentOffset + adrHighLow
        /// 
        /// </summary>
        /// <param name="txpRfStandard"></param>
        /// <param name="uid"></param>
        /// <param name="searchNumber"></param>
        /// <param name="segmentType"></param>
        /// <param name="standardSegmentData"></param>
        /// <param name="crcType"></param>
        /// <param name="crcAdrHighLow"></param>
        /// <param name="adrHighLow"></param>
        /// <param name="data"></param>
        public WriteTask(TxpRfStandard txpRfStandard, UID uid, int searchNumber, LegicSegmentType segmentType, StandardSegmentData standardSegmentData,
                         CrcType crcType, ushort crcAdrHighLow, ushort adrHighLow, List<byte> data)
            : this(txpRfStandard, uid, searchNumber, segmentType, standardSegmentData, crcType, crcAdrHighLow, adrHighLow, data, null)
        {
        }

        /// <summary>
        /// Transponder addressing: protocol + uid
        /// Segment addressing: searchnumber
        /// Data for CRC: crcType + crcAdrHighLow
        /// Effective adresses for written data: segmentOffset + adrHighLow
        /// 
        /// </summary>
        /// <param name="txpRfStandard"></param>
        /// <param name="uid"></param>
        /// <param name="searchNumber"></param>
        /// <param name="segmentType"></param>
        /// <param name="standardSegmentData"></param>
        /// <param name="crcType"></param>
        /// <param name="crcAdrHighLow"></param>
        /// <param name="adrHighLow"></param>
        /// <param name="data"></param>
        /// <param name="userKey"></param>
        public WriteTask(TxpRfStandard txpRfStandard, UID uid, int searchNumber, LegicSegmentType segmentType, StandardSegmentData standardSegmentData,
                         CrcType crcType, ushort crcAdrHighLow, ushort adrHighLow, List<byte> data, ushort? userKey)
        {
            // All settings are stored before the first command is queued. Later commands read
            // these properties while the task runs, so they must stay unchanged after
            // construction.
            TxpRfStandard = txpRfStandard;
            UID = uid;
            SearchNumber = searchNumber;
            SegmentType = segmentType;
            StandardSegmentData = standardSegmentData;
            CrcType = crcType;
            CrcAdrHighLow = crcAdrHighLow;
            AdrHighLow = adrHighLow;
            Data = data;
            UserKey = userKey;
            // Only the select command is queued here. Each later step is queued by
            // AnalyzeCommandData after the step before it has been checked.
            AddCommand(new SelectTxpCommand(TxpRfStandard, UID));
        }

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SelectTxpCommand)
            {
                SelectTxpCommand SelectTxpCommand = executedCommand as SelectTxpCommand;
                // A non-null Status is treated as a failure, without looking at Result.
                if (SelectTxpCommand.Status != null)
                    return AnalyzeFeedback.TaskFailure;

                // The segment search is queued only when the transponder reports state SReady. Any
                // other state ends the task.
                if (SelectTxpCommand.Result.TxpState == TxpState.Ok)
                {
                    AddCommand(new SearchSegmentCommand(SearchNumber, SegmentType, StandardSegmentData));
                }
                else
                    return AnalyzeFeedback.TaskFailure;
            }
            else if (executedCommand is SearchSegmentCommand)
            {
                SearchSegmentCommand SearchSegmentCommand = executedCommand as SearchSegmentCommand;
                if (SearchSegmentCommand.Status != null)
                    return AnalyzeFeedback.TaskFailure;

                // Only a valid Standard segment is accepted, whatever SegmentType was requested.
                // Any other search result ends the task before anything is written.
                if (SearchSegmentCommand.Result.SegmentType == LegicSegmentType.Standard &&
                    SearchSegmentCommand.Result.SegmentState == SegmentState.Valid)
                {
                    // Number of write commands is Data.Count / 200 rounded up, so a partial last
                    // piece still gets its own command. Example: 450 bytes gives 2.25, truncated
                    // to 2, then raised to 3 commands at offsets 0, 200 and 400. An empty Data
                    // list gives 0 commands.
                    double amountOfWriteCommands = Data.Count/200.0;
                    int count = (int) amountOfWriteCommands;
                    _AmountOfWriteCommands = amountOfWriteCommands > count ? (int) amountOfWriteCommands + 1 : (int) amountOfWriteCommands;
                    // The counters are reset here, after the segment is found, so
                    // CurrentDataSection and the addresses are only read once the segment has been
                    // located.
                    _CurrentWriteCommand = 1;

                    // When a user key is given, it is selected before the first write. The first
                    // write is then queued by the SelectUserKeyCommand branch instead of here.
                    if (UserKey.HasValue)
                        AddCommand(new SelectUserKeyCommand(UserKey.Value));
                    else
                        AddWriteCommand();
                }
                else
                    return AnalyzeFeedback.TaskFailure;
            }
            else if (executedCommand is SelectUserKeyCommand)
            {
                SelectUserKeyCommand SelectUserKeyCommand = executedCommand as SelectUserKeyCommand;
                if (SelectUserKeyCommand.Status != null)
                    return AnalyzeFeedback.TaskFailure;

                // Writing starts only when the key selection returns NoError. Any error flag ends
                // the task with nothing written.
                if (SelectUserKeyCommand.Result == SelectUserKeyState.Ok)
                {
                    AddWriteCommand();
                }
                else
                    return AnalyzeFeedback.TaskFailure;
            }
            else if (executedCommand is WriteCommand)
            {
                WriteCommand WriteCommand = executedCommand as WriteCommand;
                if (WriteCommand.Status != null)
                    return AnalyzeFeedback.TaskFailure;

                // The write state is stored before it is checked, so a failing write still leaves
                // its WriteState as the task result.
                TaskResultValue = WriteCommand.Result;

                if (WriteCommand.Result == WriteState.Ok)
                {
                    // Completion is tested for equality with the planned count, so the count must
                    // be fixed before the first write and never changed while writes are running.
                    // With empty data the count is 0 while _CurrentWriteCommand starts at 1, so
                    // this test is never true; each Ok result then queues another write past the
                    // end of Data.
                    if (_CurrentWriteCommand == _AmountOfWriteCommands)
                        return AnalyzeFeedback.TaskCompletion;

                    // The counter is raised before the next WriteCommand is built, because
                    // CurrentAdrHighLow and CurrentDataSection are both read from it. Swapping
                    // these two lines would write the same piece again at the same address.
                    _CurrentWriteCommand++;
                    // Every piece reuses the same CrcType and CrcAdrHighLow; only the address and
                    // the data change from one piece to the next.
                    AddCommand(new WriteCommand(CrcType, CrcAdrHighLow, CurrentAdrHighLowWithOffset, CurrentDataSection));
                }
                else
                    return AnalyzeFeedback.TaskFailure;
            }

            // Commands of other types, and the branches that queued a follow-up command, fall
            // through to the base analysis.
            return base.AnalyzeCommandData(executedCommand);
        }

        /// <summary>
        /// Queues the WriteCommand for the piece given by _CurrentWriteCommand. It is called for
        /// the first piece, after the segment search or the key selection; later pieces are queued
        /// in the WriteCommand branch.
        /// </summary>
        private void AddWriteCommand()
        {
            AddCommand(new WriteCommand(CrcType, CrcAdrHighLow, CurrentAdrHighLowWithOffset, CurrentDataSection));
        }
    }
}

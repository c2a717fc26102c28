/*
 * Creates a segment on a transponder and yields the AddSegmentState of that creation step; when
 * the payload exceeds 100 bytes, it writes the rest in chunks. The constructors all funnel into
 * one that resolves the payload, shares it with a DataSegment and queues the first command. That
 * is SelectTxpCommand when doSelectTxp is true, otherwise SelectUserKeyCommand or
 * AddSegmentCommand directly. AnalyzeCommandData then advances through select, optional user key,
 * add segment and writes. Meanwhile _CurrentWriteCommand and _AmountOfWriteCommands track the
 * chunk position, which CurrentAdrHighLow and CurrentDataSection turn into an offset and a byte
 * range. A non-null Status or an unexpected state on any command ends the task as Finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.LegicAdvant2000.Enums;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class AddSegmentTask : Task<AddSegmentState>
    {
        #region properties

        public TxpRfStandard TxpRfStandard { get; private set; }
        public UID UID { get; private set; }
        public BaseSegmentType SegmentType { get; private set; }
        public ushort SegmentNumber { get; private set; }
        public CrcType CrcType { get; private set; }
        public ushort CrcAdrHighLow { get; private set; }
        public ushort AdrHighLow { get; private set; }
        /// <summary>
        /// Payload for the segment. It may be null when neither the data argument nor a DataSegment
        /// supplies one, and in that case no WriteCommand is queued.
        /// </summary>
        public List<byte> Data { get; private set; }
        /// <summary>
        /// When set, a SelectUserKeyCommand with this value runs before AddSegmentCommand, and
        /// creation goes ahead only if it reports UserKeyAvailable.
        /// </summary>
        public ushort? UserKey { get; private set; }
        #endregion


        #region constructors

        #region with transponder
        /// <summary>
        /// Transponder overloads derive the RF standard and the UID from GetEffectiveUid(); those
        /// without a doSelectTxp argument pass true.
        /// </summary>
        public AddSegmentTask(Transponder transponder, BaseSegmentType segment)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), segment, true)
        {
        }

        public AddSegmentTask(Transponder transponder, BaseSegmentType segment, bool doSelectTxp)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), segment, doSelectTxp)
        {
        }

        public AddSegmentTask(Transponder transponder, BaseSegmentType segment, List<byte> data)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), segment, data, true)
        {
        }

        public AddSegmentTask(Transponder transponder, BaseSegmentType segment, List<byte> data, ushort? userKey)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), segment, data, true, userKey)
        {
        }

        public AddSegmentTask(Transponder transponder, BaseSegmentType segment, List<byte> data, bool doSelectTxp)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), segment, data, doSelectTxp)
        {
        }

        /// <summary>
        /// Overloads taking a segment number pass zero for the CRC type, the CRC address and the
        /// address.
        /// </summary>
        public AddSegmentTask(Transponder transponder, BaseSegmentType segment, ushort segmentNumber)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), segment, segmentNumber, 0, 0, 0, null, true)
        {
        }

        public AddSegmentTask(Transponder transponder, BaseSegmentType segment, ushort segmentNumber, bool doSelectTxp)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), segment, segmentNumber, 0, 0, 0, null, doSelectTxp)
        {
        }

        public AddSegmentTask(Transponder transponder, BaseSegmentType segment, ushort segmentNumber, List<byte> data)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), segment, segmentNumber, 0, 0, 0, data, true)
        {
        }

        public AddSegmentTask(Transponder transponder, BaseSegmentType segment, ushort segmentNumber, List<byte> data, bool doSelectTxp)
            : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), segment, segmentNumber, 0, 0, 0, data, doSelectTxp)
        {
        }
        #endregion

        #region with tranponderRfStandard and UID

        /// <summary>
        /// Overloads without a segment number pass zero for it as well as for the CRC settings and
        /// the address.
        /// </summary>
        public AddSegmentTask(TxpRfStandard txpRfStandard, UID uid, BaseSegmentType segment)
            : this(txpRfStandard, uid, segment, 0, 0, 0, 0, null, true)
        {
        }

        public AddSegmentTask(TxpRfStandard txpRfStandard, UID uid, BaseSegmentType segment, bool doSelectTxp)
            : this(txpRfStandard, uid, segment, 0, 0, 0, 0, null, doSelectTxp)
        {
        }

        public AddSegmentTask(TxpRfStandard txpRfStandard, UID uid, BaseSegmentType segment, List<byte> data)
            : this(txpRfStandard, uid, segment, 0, 0, 0, 0, data, true)
        {
        }

        public AddSegmentTask(TxpRfStandard txpRfStandard, UID uid, BaseSegmentType segment, List<byte> data, bool doSelectTxp)
            : this(txpRfStandard, uid, segment, 0, 0, 0, 0, data, doSelectTxp)
        {
        }

        public AddSegmentTask(TxpRfStandard txpRfStandard, UID uid, BaseSegmentType segment, List<byte> data, bool doSelectTxp, ushort? userKey)
            : this(txpRfStandard, uid, segment, 0, 0, 0, 0, data, doSelectTxp, userKey)
        {
        }

        public AddSegmentTask(TxpRfStandard txpRfStandard, UID uid, BaseSegmentType segment, ushort segmentNumber, CrcType crcType, ushort crcAdrHighLow, ushort adrHighLow, List<byte> data, bool doSelectTxp)
            : this(txpRfStandard, uid, segment, segmentNumber, crcType, crcAdrHighLow, adrHighLow, data, doSelectTxp, null)
        {
        }

        public AddSegmentTask(TxpRfStandard txpRfStandard, UID uid, BaseSegmentType segment, 
            ushort segmentNumber, CrcType crcType, ushort crcAdrHighLow, ushort adrHighLow, 
            List<byte> data, bool doSelectTxp, ushort? userKey)
        {
            TxpRfStandard = txpRfStandard;
            UID = uid;
            SegmentType = segment;
            SegmentNumber = segmentNumber;
            CrcType = crcType;
            CrcAdrHighLow = crcAdrHighLow;
            AdrHighLow = adrHighLow;
            UserKey = userKey;
            // With no data argument, a DataSegment's own non-null Data is used. Otherwise the
            // argument is taken, and it is put into a DataSegment whose Data is null or empty.
            if(data==null && SegmentType is DataSegment && (SegmentType as DataSegment).Data != null)
            {
                Data = (SegmentType as DataSegment).Data;
            }
            else
            {
                Data = data;

                if (SegmentType is DataSegment)
                {
                    if ((SegmentType as DataSegment).Data == null || (SegmentType as DataSegment).Data.Count == 0)
                    {
                        (SegmentType as DataSegment).Data = Data;
                    }
                }
            }
            
            // This overwrites the segment's Data unconditionally, so a DataSegment and this task
            // end up referring to the same list. For example, a 150-byte data argument with a
            // segment holding 40 bytes leaves both pointing at the 150-byte list, while a null
            // argument keeps the segment's 40 bytes.
            if(segment is DataSegment)
            {
                (segment as DataSegment).Data = Data;
            }
            // Without the select, the task starts at the user-key or add-segment step, the same
            // branch taken after a successful SelectTxpCommand.
            if (doSelectTxp)
            {
                this.AddCommand(new SelectTxpCommand(TxpRfStandard, UID));
            }
            else
            {
                // Index 1 stands for the creation step, which CurrentAdrHighLow maps to offset 0.
                _CurrentWriteCommand = 1;
                if (UserKey.HasValue)
                {
                    this.AddCommand(new SelectUserKeyCommand(UserKey.Value));
                }
                else
                {
                    this.AddCommand(new AddSegmentCommand(SegmentNumber, SegmentType));
                }
            }            
        }

        #endregion

        #endregion

        #region private fields

        /// <summary>
        /// Total steps including the creation step at index 1, so the number of WriteCommands is
        /// this value minus one; it is set only when Data exceeds 100 bytes.
        /// </summary>
        private int _AmountOfWriteCommands;
        /// <summary>
        /// One-based step position: 1 is the AddSegmentCommand, and 2 onward are the successive
        /// WriteCommands.
        /// </summary>
        private int _CurrentWriteCommand;

        /// <summary>
        /// Byte offset into Data for the current step. Step 2 starts at 100 and each later step
        /// adds 200; for example, step 3 gives 2*200-100 = 300.
        /// </summary>
        private ushort CurrentAdrHighLow
        { 
            get 
            {
                if (_CurrentWriteCommand == 1) return 0;
                return (ushort)((_CurrentWriteCommand - 1) * 200 - 100);
            }
        }

        /// <summary>
        /// Slice of Data for the current step, from CurrentAdrHighLow for up to 200 bytes; both
        /// branches come down to taking the smaller of 200 and the bytes left. With 350 bytes, step
        /// 2 yields bytes 100 to 299 and step 3 yields the last 50.
        /// </summary>
        private List<byte> CurrentDataSection
        {
            get
            {
                var diffCurrencCountAndCurrentAdrHighLow = Data.Count - CurrentAdrHighLow;
                if(diffCurrencCountAndCurrentAdrHighLow >= 100)
                {
                    if (Data.Count <= (CurrentAdrHighLow + 200)) return Data.GetRange(CurrentAdrHighLow, Data.Count - CurrentAdrHighLow);
                    else return Data.GetRange(CurrentAdrHighLow, 200);
                }
                else
                {
                    return Data.GetRange(CurrentAdrHighLow, Data.Count - CurrentAdrHighLow);
                }
            }
        }

        #endregion


        #region methods

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SelectTxpCommand)
            {
                var selectedTxpCommand = executedCommand as SelectTxpCommand;
                if (selectedTxpCommand.Status != null)
                    return AnalyzeFeedback.Finished;

                if (selectedTxpCommand.Result.TxpState == TxpState.SelectedTxpContactless)
                {
                    // Resets the step index to the creation step so that a later write sequence
                    // starts from a known position.
                    _CurrentWriteCommand = 1;
                    if (UserKey != null)
                    {
                        this.AddCommand(new SelectUserKeyCommand((ushort)UserKey));
                    }
                    else
                    {
                        this.AddCommand(new AddSegmentCommand(SegmentNumber, SegmentType));
                    }
                }
                else
                    return AnalyzeFeedback.Finished;
            }
            else if(executedCommand is SelectUserKeyCommand)
            {
                var selectedUserKeyCommand = executedCommand as SelectUserKeyCommand;
                if (selectedUserKeyCommand.Status != null)
                    return AnalyzeFeedback.Finished;

                // Any state other than UserKeyAvailable stops the task before the segment is
                // created.
                if (selectedUserKeyCommand.Result == SelectUserKeyState.UserKeyAvailable)
                {
                    this.AddCommand(new AddSegmentCommand(SegmentNumber, SegmentType));
                }
                else
                    return AnalyzeFeedback.Finished;
            }
            else if (executedCommand is AddSegmentCommand)
            {
                var addSegmentCommand = executedCommand as AddSegmentCommand;
                if (addSegmentCommand.Status != null)
                    return AnalyzeFeedback.Finished;

                // The creation state is recorded before it is checked, so the task reports it even
                // when it ends as Finished; only NewUserSegmentCreated continues.
                TaskResultValue = addSegmentCommand.Result.AddSegmentState;
                if (addSegmentCommand.Result.AddSegmentState == AddSegmentState.NewUserSegmentCreated)
                {
                    // A payload of up to 100 bytes needs no WriteCommand; larger payloads are
                    // written from offset 100 onward in chunks of up to 200 bytes.
                    if (Data != null && Data.Count > 100)
                    {
                        // Ceiling of (Count - 100) / 200, plus one for the creation step. For
                        // example, 350 bytes gives 1.25 + 1 = 2.25, rounded up to 3, which means
                        // two writes; 300 bytes gives exactly 2, which means one write.
                        var amountWriteCommands = (Data.Count - 100) / 200.0 + 1;
                        var amountWriteCommandsAsInt = (int)amountWriteCommands;
                        _AmountOfWriteCommands = (int)(amountWriteCommands > amountWriteCommandsAsInt ? amountWriteCommands + 1 : amountWriteCommands);
                        _CurrentWriteCommand = 2;

                        // The first write passes offset 100 as a literal, the same value
                        // CurrentAdrHighLow gives for step 2, and every write reuses the task's
                        // CRC type and CRC address.
                        this.AddCommand(new WriteCommand(CrcType, CrcAdrHighLow, 100, CurrentDataSection));
                    }
                    else
                        return AnalyzeFeedback.FinishedSuccessful;
                }
                else
                    return AnalyzeFeedback.Finished;
            }
            else if (executedCommand is WriteCommand)
            {
                var writeCommand = executedCommand as WriteCommand;
                if(writeCommand.Status != null)
                    return AnalyzeFeedback.Finished;

                if(writeCommand.Result == WriteState.OkWriteSuccessful)
                {
                    // Reaching the step total means the last chunk has been written. Otherwise the
                    // index advances and the next offset and slice are computed from it.
                    if (_CurrentWriteCommand == _AmountOfWriteCommands)
                    {
                        return AnalyzeFeedback.FinishedSuccessful;
                    }
                    else
                    {
                        _CurrentWriteCommand++;
                        this.AddCommand(new WriteCommand(CrcType, CrcAdrHighLow, CurrentAdrHighLow, CurrentDataSection));
                    }
                }
                else
                    return AnalyzeFeedback.Finished;
            }

            // Branches that queued a command, and command types not handled above, fall through to
            // the base implementation.
            return base.AnalyzeCommandData(executedCommand);
        }
        #endregion
    }
}

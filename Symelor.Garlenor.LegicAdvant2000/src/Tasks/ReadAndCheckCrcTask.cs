/*
 * Selects a transponder, finds a standard segment by its search data, and reads from the segment
 * once per entry of a CRC address list, joining the returned bytes into the result.
 * AnalyzeCommandData chains the steps: select, segment search, segment info, an optional user-key
 * selection, then the reads. A counter shared by the info, key and read branches picks the CRC
 * address for each read. It is advanced right after each read is queued, and the task ends with
 * the collected bytes once every address has been read. Any non-null Status or failing state stops
 * the task with failure.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    public class ReadAndCheckCrcTask : Task<List<byte>>
    {
        #region Fields

        private int _TotalSegmentLength;
        /// <summary>
        /// Number of reads to perform, equal to the number of CRC addresses.
        /// </summary>
        private int _AmountOfReadCommands;
        /// <summary>
        /// Index of the CRC address for the next read; it is compared with _AmountOfReadCommands to
        /// decide whether another read is queued.
        /// </summary>
        private int _CurrentReadCommand;
        private IEnumerable<ushort> _CrcAdressList;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Start address for the current read: the CRC address at the current index minus
        /// DataLength, so 0x0120 with a DataLength of 0x20 gives 0x0100. The ushort cast keeps the
        /// low 16 bits, so an address below DataLength wraps around. It is evaluated when the
        /// ReadCommand is built, before the index is incremented.
        /// </summary>
        private ushort CurrentAdrHighLowWithOffset
        {
            get
            {
                return (ushort)(_CrcAdressList.ElementAt(_CurrentReadCommand) - DataLength);
            }
        }

        public TxpRfStandard TxpRfStandard { get; private set; }

        public UID UID { get; private set; }

        public int SearchNumber { get; private set; }

        public LegicSegmentType SegmentType { get; private set; }

        public StandardSegmentData StandardSegmentData { get; private set; }

        public CrcType CrcType { get; private set; }

        public CrcFlagsPrime CrcFlagsPrime { get; private set; }

        public ushort CrcAdrHighLow { get; private set; }

        public ushort AdrHighLow { get; private set; }

        public ushort DataLength { get; private set; }

        public ushort? UserKey { get; private set; }

        public SegmentInfo SegmentInfo { get; private set; }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Convenience form that searches segment 1 as a primary standard segment, using the search
        /// string both as search data and as stamp, each with a length equal to the string's byte
        /// count.
        /// </summary>
        public ReadAndCheckCrcTask(Transponder transponder, List<byte> searchString, CrcType crcType, CrcFlagsPrime crcFlagsPrime, List<ushort> crcAdrList, ushort adrHighLow, ushort dataLength, ushort? userKey)
            : this(
            SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()),
            transponder.GetEffectiveUid(),
            1,
            LegicSegmentType.PrimaryStandardSegment,
            new StandardSegmentData
            {
                SearchStringLength = searchString.Count,
                StampLengthPrime = searchString.Count,
                SearchStringList = searchString
            },
            crcType, crcFlagsPrime, crcAdrList, adrHighLow, dataLength, userKey)
        {
        }

        public ReadAndCheckCrcTask(TxpRfStandard txpRfStandard, UID uid, int searchNumber, LegicSegmentType segmentType, StandardSegmentData standardSegmentData, CrcType crcType, CrcFlagsPrime crcFlagsPrime,
            IEnumerable<ushort> crcAdrList, ushort adrHighLow, ushort dataLength, ushort? userKey)
        {
            // Preset
            TxpRfStandard = txpRfStandard;
            UID = uid;
            SearchNumber = searchNumber;
            SegmentType = segmentType;
            this.StandardSegmentData = standardSegmentData;
            CrcType = crcType;
            CrcFlagsPrime = crcFlagsPrime;

            _CrcAdressList = crcAdrList;
            // ElementAt(0) throws on an empty sequence, so the address list needs at least one
            // entry.
            CrcAdrHighLow = _CrcAdressList.ElementAt(0);

            AdrHighLow = adrHighLow;
            DataLength = dataLength;
            UserKey = userKey;

            // Selection is the only command queued here; later commands come from
            // AnalyzeCommandData.
            AddCommand(new SelectTxpCommand(TxpRfStandard, UID));
        }

        #endregion // Constructors

        #region Actions

        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SelectTxpCommand)
            {
                SelectTxpCommand selectTxpCommand = executedCommand as SelectTxpCommand;

                if (selectTxpCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }

                if (selectTxpCommand.Result.TxpState == TxpState.Ok)
                {
                    AddCommand(new SearchSegmentCommand(SearchNumber, SegmentType, StandardSegmentData));
                }
                else
                {
                    return AnalyzeFeedback.StopWithFailure;
                }
            }
            else if (executedCommand is SearchSegmentCommand)
            {
                SearchSegmentCommand searchSegmentCommand = executedCommand as SearchSegmentCommand;

                if (searchSegmentCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }

                // Only primary or secondary standard segments in state Ok or OkReadOnly go on to
                // the info query; any other search result fails the task.
                if (searchSegmentCommand.Result.SegmentType == LegicSegmentType.PrimaryStandardSegment ||
                    searchSegmentCommand.Result.SegmentType == LegicSegmentType.SecondaryStandardSegment
                    )
                {
                    if (searchSegmentCommand.Result.SegmentState == SegmentState.Ok ||
                        searchSegmentCommand.Result.SegmentState == SegmentState.OkReadOnly)
                    {
                        AddCommand(new GetTxpInfoCommand(InfoType.SegmentInfo));
                    }
                    else
                    {
                        return AnalyzeFeedback.StopWithFailure;
                    }
                }
                else
                {
                    return AnalyzeFeedback.StopWithFailure;
                }
            }
            else if (executedCommand is GetTxpInfoCommand)
            {
                GetTxpInfoCommand getTxpInfoCommand = executedCommand as GetTxpInfoCommand;

                if (getTxpInfoCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }

                if (getTxpInfoCommand.Result.GetTxpInfoState == GetTxpInfoState.Ok && getTxpInfoCommand.Result.TxpInfo is SegmentInfo)
                {
                    SegmentInfo = getTxpInfoCommand.Result.TxpInfo as SegmentInfo;

                    _TotalSegmentLength = SegmentInfo.DataLength;

                    _TotalSegmentLength = DataLength;

                    // One read is performed per CRC address; for example, three addresses yield
                    // three reads.
                    _AmountOfReadCommands = _CrcAdressList.Count();

                    // The index is reset before the first read, which uses address 0, either right
                    // away or after the user key is selected.
                    _CurrentReadCommand = 0;
                    // When a user key is given, it is selected first, and the first read is queued
                    // only after SelectUserKeyCommand succeeds.
                    if (UserKey != null)
                    {
                        AddCommand(new SelectUserKeyCommand(UserKey.Value));
                    }
                    else
                    {
                        AddReadCommand();
                        // The index is advanced after queuing because the offset property reads it
                        // while the command is built.
                        _CurrentReadCommand++;
                    }
                }
                else
                {
                    return AnalyzeFeedback.StopWithFailure;
                }
            }
            else if (executedCommand is SelectUserKeyCommand)
            {
                SelectUserKeyCommand selectUserKeyCommand = executedCommand as SelectUserKeyCommand;

                if (selectUserKeyCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }
                if (selectUserKeyCommand.Result == Enums.SelectUserKeyState.Ok)
                {
                    AddReadCommand();
                    _CurrentReadCommand++;
                }
                else
                {
                    return AnalyzeFeedback.StopWithFailure;
                }
            }
            else if (executedCommand is ReadCommand)
            {
                ReadCommand readCommand = executedCommand as ReadCommand;

                if (readCommand.Status != null)
                {
                    return AnalyzeFeedback.StopWithFailure;
                }

                if (readCommand.Result.ReadState == ReadState.Ok)
                {
                    // The result list is created on the first successful read, and the data from
                    // each read is appended in CRC-list order.
                    if (TaskResultValue == null)
                    {
                        TaskResultValue = new List<byte>();
                    }

                    TaskResultValue.AddRange(readCommand.Result.Data);

                    // Trace with three addresses: the first read used index 0 and left it at 1.
                    // The next replies queue reads for indexes 1 and 2, leaving 3. At the third
                    // reply, 3 < 3 is false, so the task stops with the collected bytes.
                    if (_CurrentReadCommand < _AmountOfReadCommands)
                    {
                        // Each read asks for at most 200 bytes: a DataLength of 300 requests 200
                        // bytes per read, while 150 requests 150.
                        if (DataLength > 200)
                        {
                            AddCommand(new ReadCommand(CrcType, CrcFlagsPrime, _CrcAdressList.ElementAt(_CurrentReadCommand), CurrentAdrHighLowWithOffset, (ushort)200));
                        }
                        else
                        {
                            AddCommand(new ReadCommand(CrcType, CrcFlagsPrime, _CrcAdressList.ElementAt(_CurrentReadCommand), CurrentAdrHighLowWithOffset, DataLength));
                        }

                        _CurrentReadCommand++;
                    }
                    else
                    {
                        return AnalyzeFeedback.StopWithResult;
                    }
                }
                else
                {
                    return AnalyzeFeedback.StopWithFailure;
                }
            }

            return base.AnalyzeCommandData(executedCommand);
        }

        /// <summary>
        /// Queues the first read using CrcAdrHighLow, which is list entry 0, the same entry the
        /// offset property uses at index 0.
        /// </summary>
        private void AddReadCommand()
        {
            if (DataLength > 200)
            {
                AddCommand(new ReadCommand(CrcType, CrcFlagsPrime, CrcAdrHighLow, CurrentAdrHighLowWithOffset, 200));
            }
            else
            {
                AddCommand(new ReadCommand(CrcType, CrcFlagsPrime, CrcAdrHighLow, CurrentAdrHighLowWithOffset, DataLength));
            }
        }

        #endregion // Actions
    }
}

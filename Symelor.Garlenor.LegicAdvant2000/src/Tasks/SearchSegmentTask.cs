using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000.Tasks
{
    /// <summary>
    /// Task Search Segment
    /// </summary>
    public class SearchSegmentTask : Task<int>
    {
        #region Properties

        /// <summary>
        /// TxpRfStandard
        /// </summary>
        public TxpRfStandard TxpRfStandard { get; private set; }

        /// <summary>
        /// The Transponder unique identifier as 32 or 64 bits unsigned Integer. Partition ID is supported on MIM V2c or later. If Custom UID is used use that one instead.
        /// </summary>
        public UID UID { get; private set; }

        /// <summary>
        /// Search Number
        /// </summary>
        public int SearchNumber { get; private set; }

        /// <summary>
        /// Segment Type of the Segment
        /// </summary>
        public LegicSegmentType SegmentType { get; private set; }

        /// <summary>
        /// Standard Segment Data
        /// </summary>
        public StandardSegmentData StandardSegmentData { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Create a new instance of SearchSegmentTask
        /// </summary>
        /// <param name="transponder">transponder</param>
        public SearchSegmentTask(Transponder transponder)
           : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.NotApplicable, new StandardSegmentData())
        {
        }

        /// <summary>
        /// Create a new instance of SearchSegmentTask
        /// </summary>
        /// <param name="txpRfStandard">txpRfStandard</param>
        /// <param name="uid">uid</param>
        public SearchSegmentTask(TxpRfStandard txpRfStandard, UID uid)
            : this(txpRfStandard, uid, 1, LegicSegmentType.SelectTokenIntermediate, new StandardSegmentData())
        {
        }

        /// <summary>
        /// Create a new instance of SearchSegmentTask
        /// </summary>
        /// <param name="transponder">transponder</param>
        /// <param name="searchNumber">searchNumber</param>
        public SearchSegmentTask(Transponder transponder, int searchNumber)
           : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), searchNumber, LegicSegmentType.NotApplicable, new StandardSegmentData())
        {
        }

        /// <summary>
        /// Create a new instance of SearchSegmentTask
        /// </summary>
        /// <param name="transponder">transponder</param>
        /// <param name="standardSegmentData">standardSegmentData</param>
        public SearchSegmentTask(Transponder transponder, StandardSegmentData standardSegmentData)
           : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.NotApplicable, standardSegmentData)
        {
        }

        /// <summary>
        /// Create a new instance of SearchSegmentTask
        /// </summary>
        /// <param name="transponder">transponder</param>
        /// <param name="searchString">searchString</param>
        public SearchSegmentTask(Transponder transponder, List<byte> searchString)
           : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), 1, LegicSegmentType.SelectTokenIntermediate, new StandardSegmentData() { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString })
        {
        }

        /// <summary>
        /// Create a new instance of SearchSegmentTask
        /// </summary>
        /// <param name="txpRfStandard">txpRfStandard</param>
        /// <param name="uid">uid</param>
        /// <param name="searchNumber">searchNumber</param>
        public SearchSegmentTask(TxpRfStandard txpRfStandard, UID uid, int searchNumber)
           : this(txpRfStandard, uid, searchNumber, LegicSegmentType.NotApplicable, new StandardSegmentData())
        {
        }

        /// <summary>
        /// Create a new instance of SearchSegmentTask
        /// </summary>
        /// <param name="txpRfStandard">txpRfStandard</param>
        /// <param name="uid">uid</param>
        /// <param name="standardSegmentData">standardSegmentData</param>
        public SearchSegmentTask(TxpRfStandard txpRfStandard, UID uid, StandardSegmentData standardSegmentData)
           : this(txpRfStandard, uid, 0, LegicSegmentType.NotApplicable, standardSegmentData)
        {
        }

        /// <summary>
        /// Create a new instance of SearchSegmentTask
        /// </summary>
        /// <param name="txpRfStandard">txpRfStandard</param>
        /// <param name="uid">uid</param>
        /// <param name="searchString">searchString</param>
        public SearchSegmentTask(TxpRfStandard txpRfStandard, UID uid, List<byte> searchString)
           : this(txpRfStandard, uid, 0, LegicSegmentType.NotApplicable, new StandardSegmentData() { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString })
        {
        }

        /// <summary>
        /// Create a new instance of SearchSegmentTask
        /// </summary>
        /// <param name="transponder">transponder</param>
        /// <param name="searchNumber">searchNumber</param>
        /// <param name="segmentType">segmentType</param>
        /// <param name="standardSegmentData">standardSegmentData</param>
        public SearchSegmentTask(Transponder transponder, int searchNumber, LegicSegmentType segmentType, StandardSegmentData standardSegmentData)
           : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), searchNumber, segmentType, standardSegmentData)
        {
        }

        /// <summary>
        /// Create a new instance of SearchSegmentTask
        /// </summary>
        /// <param name="transponder">transponder</param>
        /// <param name="searchNumber">searchNumber</param>
        /// <param name="segmentType">segmentType</param>
        /// <param name="searchString">searchString</param>
        public SearchSegmentTask(Transponder transponder, int searchNumber, LegicSegmentType segmentType, List<byte> searchString)
           : this(SearchTxpCommand.GetAppropriateTxpRfStandard(transponder.GetEffectiveUid()), transponder.GetEffectiveUid(), searchNumber, segmentType, new StandardSegmentData() { SearchStringLength = searchString.Count, StampLengthPrime = searchString.Count, SearchStringList = searchString })
        {
        }

        /// <summary>
        /// Create a new instance of SearchSegmentTask
        /// </summary>
        /// <param name="txpRfStandard">txpRfStandard</param>
        /// <param name="uid">uid</param>
        /// <param name="searchNumber">searchNumber</param>
        /// <param name="segmentType">segmentType</param>
        /// <param name="standardSegmentData">standardSegmentData</param>
        public SearchSegmentTask(TxpRfStandard txpRfStandard, UID uid, int searchNumber, LegicSegmentType segmentType, StandardSegmentData standardSegmentData)
        {
            // The properties are set before the select command is queued because the search
            // command built after selection reads SearchNumber, SegmentType and
            // StandardSegmentData from them.
            TxpRfStandard = txpRfStandard;
            UID = uid;
            SearchNumber = searchNumber;
            SegmentType = segmentType;
            StandardSegmentData = standardSegmentData;

            // Only the select is queued here; the search command is added once the transponder has
            // been selected successfully.
            AddCommand(new SelectTxpCommand(TxpRfStandard, UID));
        }

        #endregion

        #region Base Method

        /// <summary>
        /// Analyze Command Data
        /// </summary>
        /// <param name="executedCommand">executedCommand</param>
        /// <returns>Analyze Feedback</returns>
        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SelectTxpCommand)
            {
                SelectTxpCommand selectTxpCommand = executedCommand as SelectTxpCommand;
                if (selectTxpCommand.Status != null)
                {
                    return AnalyzeFeedback.Error;
                }

                // A missing Result is treated like a failed selection, so the search is never sent
                // to an unselected transponder.
                if (selectTxpCommand.Result != null && selectTxpCommand.Result.TxpState == TxpState.Ok)
                {
                    // Queued here rather than in the constructor so that a search always follows a
                    // successful selection.
                    AddCommand(new SearchSegmentCommand(SearchNumber, SegmentType, StandardSegmentData));
                }
                else
                {
                    return AnalyzeFeedback.Error;
                }
            }
            else if (executedCommand is SearchSegmentCommand)
            {
                SearchSegmentCommand searchSegmentCommand = executedCommand as SearchSegmentCommand;
                if (searchSegmentCommand.Status != null)
                {
                    return AnalyzeFeedback.Error;
                }

                // A read-only segment still counts as found; its number becomes the result just
                // like a writable one.
                if (searchSegmentCommand.Result.SegmentState == SegmentState.Ok || searchSegmentCommand.Result.SegmentState == SegmentState.OkReadOnly)
                {
                    TaskResultValue = searchSegmentCommand.Result.SegmentNumber;
                    return AnalyzeFeedback.Finished;
                }
                else
                {
                    // No Result found
                    TaskResultValue = 0;
                    // When nothing matches, the result is 0 and the task ends in Error, so callers
                    // see both signals.
                    return AnalyzeFeedback.Error;
                }
            }

            return base.AnalyzeCommandData(executedCommand);
        }

        #endregion
    }
}

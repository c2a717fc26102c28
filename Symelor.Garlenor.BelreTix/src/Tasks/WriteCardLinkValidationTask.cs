/*
 * Writes a CardLink validation stamp into a card segment as a batch task whose result is a
 * WriteState. The constructor turns the stamp into bytes and looks up a user key index from the
 * security settings and the segment's stamp data. If an index is found, a SelectUserKeyCommand is
 * queued first and the write is queued only after it succeeds. Otherwise the write is queued at
 * once. AnalyzeCommandData handles each executed command: a non-null Status or a non-OK result
 * aborts, and an OK write ends the task without error.
 */
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    public class WriteCardLinkValidationTask : Task<WriteState>
    {
        #region Constructor
        /// <summary>
        /// Uses the current CardLinkDateTime.Now as the stamp to write.
        /// </summary>
        public WriteCardLinkValidationTask(BaseSegmentType segment)
            : this(segment, CardLinkDateTime.Now)
        { 
        }

        public WriteCardLinkValidationTask(BaseSegmentType segment, CardLinkDateTime validatedValidationStamp)
            : this(segment, validatedValidationStamp, null)
        {
        }
        
        public WriteCardLinkValidationTask(BaseSegmentType segment, CardLinkDateTime validatedValidationStamp, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
            : this(segment, validatedValidationStamp, legicSecuritySettingsWithoutKeys, null)
        {
        }

        public WriteCardLinkValidationTask(BaseSegmentType segment, CardLinkDateTime validatedValidationStamp, LegicSecuritySettings legicSecuritySettingsWithoutKeys, uint? offset)
        {
            _Segment = segment;
            _Offset = offset;
            // The stamp bytes are computed once here, and each write command gets its own List
            // copy of them.
            _ValidatedValidationStampBytes = CardLinkBaseAccessAndTemporaryMaster.GetValidationStamp(validatedValidationStamp);

            // A null index means no key selection is needed, so the write is queued directly.
            var userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _Segment.StampData);
            if (userKeyIndex != null)
            {
                AddCommand(new SelectUserKeyCommand(userKeyIndex.Value));
            }
            else
            {
                AddWriteCommand();
            }
        }
        #endregion

        #region Method overrides
        protected override AnalyzeFeedback AnalyzeCommandData(ICommand executedCommand)
        {
            if (executedCommand is SelectUserKeyCommand)
            {
                var selectUserKeyCommand = (executedCommand as SelectUserKeyCommand);
                // Any non-null Status aborts before the result is looked at.
                if (selectUserKeyCommand.Status != null)
                {
                    return AnalyzeFeedback.Abort;
                }

                if (selectUserKeyCommand.Result == Symelor.Garlenor.LegicAdvant2000.Enums.SelectUserKeyState.OK)
                {
                    // Queuing the write here means it runs only after a successful key selection.
                    AddWriteCommand();
                }
                else
                {
                    return AnalyzeFeedback.Abort;
                }
            }
            else if (executedCommand is WriteCommand)
            {
                var writeCommand = (executedCommand as WriteCommand);
                if (writeCommand.Status != null)
                {
                    return AnalyzeFeedback.Abort;
                }

                // The result is stored before checking it, so TaskResultValue also holds a non-OK
                // WriteState when the task aborts.
                TaskResultValue = writeCommand.Result;
                if (writeCommand.Result == WriteState.OK)
                {
                    return AnalyzeFeedback.ExitWithoutError;
                }

                return AnalyzeFeedback.Abort;
            }

            // Other command types fall back to the base handling.
            return base.AnalyzeCommandData(executedCommand);
        }
        #endregion

        #region Private methods
        private void AddWriteCommand()
        {
            // For a subdivided segment, the target is the first part of type CardLinkSegment. For
            // example, a part offset of 10 gives write address 13. With no such part, nothing is
            // queued.
            if (_Segment != null && _Segment is SubDividedSegment)
            {
                var segPart =
                    (_Segment as SubDividedSegment).SegmentParts.FirstOrDefault(
                        segTemp => segTemp.SegmentType == typeof (CardLinkSegment));
                if (segPart != null)
                {
                    AddCommand(new WriteCommand((_Segment as DataAndLegicAccessBaseSegmentType).CrcType, (_Segment as DataAndLegicAccessBaseSegmentType).CrcAdress, (ushort)(segPart.Offset + 3),
                                new List<byte>(_ValidatedValidationStampBytes)));
                }
            }
            else if (_Segment != null && _Segment is CardLinkSegment)
            {
                // A null offset counts as 0, so the stamp is written at address 3.
                AddCommand(new WriteCommand((_Segment as DataAndLegicAccessBaseSegmentType).CrcType, (_Segment as DataAndLegicAccessBaseSegmentType).CrcAdress, (ushort)(_Offset.GetValueOrDefault()+3),
                                new List<byte>(_ValidatedValidationStampBytes)));
            }
        }
        #endregion

        #region Private members
        private byte[] _ValidatedValidationStampBytes;
        private BaseSegmentType _Segment;
        /// <summary>
        /// Optional start offset, used only for a plain CardLinkSegment.
        /// </summary>
        private uint? _Offset;
        #endregion
    }
}

/*
 * Writes a FreeSelection record into a matching segment on the selected transponder, and creates
 * that segment when the card lacks it. The constructor finds the first FreeSelectionSegment in the
 * card configuration for the given stamp and offset. It then resolves a user key index for that
 * segment and queues a HasSegmentTask. AnalyzeTaskData reacts to each finished subtask: it follows
 * an existing segment with a WriteTask and a missing one with an AddSegmentTask. The found segment
 * and user key are kept in fields that both steps share, and a failed write or add ends the run
 * with that subtask's state as the result.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    /// <summary>
    /// The type argument is Enum so that TaskResultValue can hold either a WriteState or an
    /// AddSegmentState, depending on which subtask failed.
    /// </summary>
    public class WriteFreeSelectionTask : MultiTask<Enum>
    {
        /// <summary>
        /// When true, a segment missing from the card is an error rather than something to create.
        /// </summary>
        private readonly bool _DoOnlyWriteTask;
        private readonly BaseSegmentType _FoundSegment;
        private readonly Media _Media;
        private readonly FreeSelection _FreeSelection;
        /// <summary>
        /// Stays null when no segment is found, because the constructor returns before this is
        /// resolved.
        /// </summary>
        private readonly ushort? _UserKey;

        public WriteFreeSelectionTask(Media media, LegicCardConfiguration legicCardConfiguration, FreeSelection freeSelection)
            : this(media, legicCardConfiguration, null, freeSelection)
        {
        }

        public WriteFreeSelectionTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, FreeSelection freeSelection)
            : this(media, legicCardConfiguration, stamp, freeSelection, false)
        {
        }

        public WriteFreeSelectionTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, FreeSelection freeSelection, bool doOnlyWriteTask)
            : this(media, legicCardConfiguration, stamp, null, freeSelection, doOnlyWriteTask, null)
        {

        }

        /// <summary>
        /// The shorter constructors all chain here with a null offset and null security settings. A
        /// null stamp is passed on to the segment lookup unchanged.
        /// </summary>
        public WriteFreeSelectionTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, FreeSelection freeSelection, bool doOnlyWriteTask, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
        {
            _DoOnlyWriteTask = doOnlyWriteTask;
            _FreeSelection = freeSelection;
            _Media = media;
            _FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<FreeSelectionSegment>(legicCardConfiguration, stamp, offset);
            // With no matching segment in the configuration, no subtask is added and the task has
            // nothing queued.
            if (_FoundSegment == null)
                return;

            // if there is no security settings (no legic advant)
            _UserKey = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);
            AddTask(new HasSegmentTask<FreeSelectionSegment>(media, legicCardConfiguration, _FoundSegment));
        }


        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is HasSegmentTask<FreeSelectionSegment>)
            {
                // True overwrites the existing segment through its stamp. False creates the
                // segment, unless _DoOnlyWriteTask is set, in which case the run stops as
                // Unrecoverable without setting a result value.
                if ((executedTask as HasSegmentTask<FreeSelectionSegment>).TaskResultValue)
                {

                    // The segment's SegmentDataLength is passed to Serialize, so the record is
                    // built for that segment's size. The as-casts assume the found segment is both
                    // a FreeSelectionSegment and a DataAndLegicAccessBaseSegmentType; if it is
                    // not, the member access throws NullReferenceException.
                    AddTask(new WriteTask(_Media.SelectedTransponder, _FoundSegment.StampData, new List<byte>(_FreeSelection.Serialize((int)((_FoundSegment as FreeSelectionSegment).SegmentDataLength))), (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcType,
                        (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcAdress, _UserKey));
                }
                else if (!_DoOnlyWriteTask)
                {
                    AddTask(new AddSegmentTask(_Media.SelectedTransponder, _FoundSegment, new List<byte>(_FreeSelection.Serialize((int)((_FoundSegment as FreeSelectionSegment).SegmentDataLength))), _UserKey));
                }
                else
                    return AnalyzeFeedback.Unrecoverable;
            }
            else if (executedTask is WriteTask)
            {
                var state = (executedTask as WriteTask).TaskResultValue;
                // A failed batch and a non-success write state are treated alike. Either one
                // copies the write state into TaskResultValue before stopping.
                if ((executedTask.BatchResult != ProcessResult.Success) || (state != WriteState.Success))
                {
                    TaskResultValue = state;
                    return AnalyzeFeedback.Unrecoverable;
                }
                else
                    return AnalyzeFeedback.Processed;
            }
            else if (executedTask is AddSegmentTask)
            {
                var state = (executedTask as AddSegmentTask).TaskResultValue;
                if ((executedTask.BatchResult != ProcessResult.Success) || (state != AddSegmentState.Success))
                {
                    TaskResultValue = state;
                    return AnalyzeFeedback.Unrecoverable;
                }
                else
                    return AnalyzeFeedback.Processed;
            }
            // Subtasks of any other type fall through to the base class handling.
            return base.AnalyzeTaskData(executedTask);
        }
    }
}

/*
 * Stores a LockerLock record in a segment of the selected transponder, writing over it if the
 * segment exists and adding it if not. The constructor finds the first LockerLockSegment for the
 * stamp and offset, resolves the user key index and queues a HasSegmentTask. AnalyzeTaskData turns
 * the result of that check into either a WriteTask or an AddSegmentTask. Each carries the
 * serialized record and the shared user key. The first failure of either step stores its state as
 * this task's result and ends the run.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.DTO.MediaApplications.Data.LockerLock;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    /// <summary>
    /// Enum is the result type so that both WriteState and AddSegmentState values fit.
    /// </summary>
    public class WriteLockerLockTask : MultiTask<Enum>
    {
        /// <summary>
        /// True forbids creating the segment, so a missing segment is an error.
        /// </summary>
        private readonly bool _DoOnlyWriteTask;
        private readonly BaseSegmentType _FoundSegment;
        private readonly Media _Media;
        private readonly LockerLock _LockerLock;
        /// <summary>
        /// Only set once a segment has been found.
        /// </summary>
        private readonly ushort? _UserKey;

        public WriteLockerLockTask(Media media, LegicCardConfiguration legicCardConfiguration, LockerLock lockerLock)
            : this(media, legicCardConfiguration, null, lockerLock)
        {
        }

        public WriteLockerLockTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, LockerLock lockerLock)
            : this(media, legicCardConfiguration, stamp, lockerLock, false)
        {
        }

        public WriteLockerLockTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, LockerLock lockerLock, bool doOnlyWriteTask)
            : this(media, legicCardConfiguration, stamp, null, lockerLock, doOnlyWriteTask, null)
        {

        }

        /// <summary>
        /// The other constructors chain here with a null offset and null security settings.
        /// </summary>
        public WriteLockerLockTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, LockerLock lockerLock, bool doOnlyWriteTask, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
        {
            _DoOnlyWriteTask = doOnlyWriteTask;
            _LockerLock = lockerLock;
            _Media = media;
            _FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<LockerLockSegment>(legicCardConfiguration, stamp, offset);
            // If no LockerLockSegment matches, no subtask is queued.
            if (_FoundSegment == null)
                return;

            // if there is no security settings (no legic advant)
            _UserKey = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);
            AddTask(new HasSegmentTask<LockerLockSegment>(media, legicCardConfiguration, _FoundSegment));
        }


        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is HasSegmentTask<LockerLockSegment>)
            {
                // An existing segment is overwritten through its stamp. A missing one is added
                // unless _DoOnlyWriteTask is set, in which case the run stops as Unrecoverable and
                // no result value is set.
                if ((executedTask as HasSegmentTask<LockerLockSegment>).TaskResultValue)
                {

                    // The as-cast to DataAndLegicAccessBaseSegmentType must succeed to supply the
                    // CRC type and address; otherwise the member access throws
                    // NullReferenceException.
                    AddTask(new WriteTask(_Media.SelectedTransponder, _FoundSegment.StampData, new List<byte>(_LockerLock.Serialize()), (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcType,
                        (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcAdress, _UserKey));
                }
                else if (!_DoOnlyWriteTask)
                {
                    AddTask(new AddSegmentTask(_Media.SelectedTransponder, _FoundSegment, new List<byte>(_LockerLock.Serialize()), _UserKey));
                }
                else
                    return AnalyzeFeedback.Unrecoverable;
            }
            else if (executedTask is WriteTask)
            {
                var state = (executedTask as WriteTask).TaskResultValue;
                // Stops on a failed batch or any write state other than Success, keeping that
                // state as the result.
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
                // Creating the segment is judged the same way, using AddSegmentState.
                if ((executedTask.BatchResult != ProcessResult.Success) || (state != AddSegmentState.Success))
                {
                    TaskResultValue = state;
                    return AnalyzeFeedback.Unrecoverable;
                }
                else
                    return AnalyzeFeedback.Processed;
            }
            // Other subtask types are left to the base class.
            return base.AnalyzeTaskData(executedTask);
        }
    }
}

/*
 * Writes an Identification record into a matching segment on the selected transponder, and adds
 * the segment when the card does not have it yet. The constructor finds the first
 * IdentificationSegment for the given stamp and offset, resolves a user key index and queues a
 * HasSegmentTask. AnalyzeTaskData then chooses between a WriteTask and an AddSegmentTask based on
 * that check, and both use the same serialized record and user key. A failed write or add stores
 * its state as this task's result and ends the run as Unrecoverable.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.Identification;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    /// <summary>
    /// Inherits from MultiTask of Enum so that a failing WriteState or AddSegmentState can be
    /// stored as the result.
    /// </summary>
    public class WriteIdentificationTask : MultiTask<Enum>
    {
        /// <summary>
        /// When set, a missing segment stops the run instead of being created.
        /// </summary>
        private readonly bool _DoOnlyWriteTask;
        private readonly BaseSegmentType _FoundSegment;
        private readonly Media _Media;
        private readonly Identification _Identification;
        /// <summary>
        /// Left null if the constructor finds no segment.
        /// </summary>
        private readonly ushort? _UserKey;

        public WriteIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration, Identification identification)
            : this(media, legicCardConfiguration, null, identification)
        {
        }

        public WriteIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, Identification identification)
            : this(media, legicCardConfiguration, stamp, identification, false)
        {
        }

        public WriteIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, Identification identification, bool doOnlyWriteTask)
            : this(media, legicCardConfiguration, stamp, null, identification, doOnlyWriteTask, null)
        {

        }

        /// <summary>
        /// The other constructors chain here, passing a null offset and no security settings.
        /// </summary>
        public WriteIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, Identification identification, bool doOnlyWriteTask, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
        {
            _DoOnlyWriteTask = doOnlyWriteTask;
            _Identification = identification;
            _Media = media;
            _FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<IdentificationSegment>(legicCardConfiguration, stamp, offset);
            // Without a matching segment, the constructor queues no subtask.
            if (_FoundSegment == null)
                return;

            // if there is no security settings (no legic advant)
            _UserKey = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);
            AddTask(new HasSegmentTask<IdentificationSegment>(media, legicCardConfiguration, _FoundSegment));
        }


        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is HasSegmentTask<IdentificationSegment>)
            {
                // A true result leads to overwriting the existing segment's data. A false result
                // leads to adding the segment, unless only writing is allowed; in that case the
                // run stops without a result value.
                if ((executedTask as HasSegmentTask<IdentificationSegment>).TaskResultValue)
                {

                    // Serialize takes no length here, so the payload is whatever the record
                    // produces. The segment must also be a DataAndLegicAccessBaseSegmentType to
                    // supply the CRC type and address.
                    AddTask(new WriteTask(_Media.SelectedTransponder, _FoundSegment.StampData, new List<byte>(_Identification.Serialize()), (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcType,
                        (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcAdress, _UserKey));
                }
                else if (!_DoOnlyWriteTask)
                {
                    AddTask(new AddSegmentTask(_Media.SelectedTransponder, _FoundSegment, new List<byte>(_Identification.Serialize()), _UserKey));
                }
                else
                    return AnalyzeFeedback.Unrecoverable;
            }
            else if (executedTask is WriteTask)
            {
                var state = (executedTask as WriteTask).TaskResultValue;
                // A failed batch and a write state other than Success both stop the run, and the
                // state read from the write is kept as the result.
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
                // The same rule applies to adding the segment, using AddSegmentState.
                if ((executedTask.BatchResult != ProcessResult.Success) || (state != AddSegmentState.Success))
                {
                    TaskResultValue = state;
                    return AnalyzeFeedback.Unrecoverable;
                }
                else
                    return AnalyzeFeedback.Processed;
            }
            // Any other subtask type goes to the base handling.
            return base.AnalyzeTaskData(executedTask);
        }
    }
}

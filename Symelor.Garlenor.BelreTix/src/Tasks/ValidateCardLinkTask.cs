/*
 * Writes a card-link validation timestamp to a card in two queued steps. The constructor picks a
 * target segment from the card configuration and queues an existence check for it. On multi-app
 * media it prefers a card-link part inside a subdivided segment. AnalyzeTaskData stores the
 * check's result in the matching flag, and AddWriteCardLinkValidationTask then queues the write
 * only if the segment was reported present. The write's batch result and write state together
 * decide whether the task finishes or fails.
 */
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;
using System.Linq;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    /// <summary>
    /// Writes the validation timestamp into the card-link segment, first checking that the segment
    /// exists on the card.
    /// </summary>
    public class ValidateCardLinkTask : MultiTask<WriteState>
    {
        /// <summary>
        /// Set only for multi-app media and otherwise left null, which sends the later checks to
        /// the first found segment.
        /// </summary>
        BaseSegmentType _FoundMigrationSegment;
        BaseSegmentType _FirstFoundSegment;
        BaseSegmentType _FoundSegment;

        Media _Media;
        CardLinkDateTime _CardLinkDateTime;
        /// <summary>
        /// These record which existence check was queued, so AnalyzeTaskData stores its result in
        /// the matching Has flag.
        /// </summary>
        bool _IsSubdividedSegment;
        bool _IsCardLinkSegment;
        bool _HasMigrationSegment;
        bool _HasFirstFoundSegment;
        LegicSecuritySettings _LegicSecuritySettings;

        public ValidateCardLinkTask(Media media, LegicCardConfiguration legicCardConfiguration, CardLinkDateTime cardLinkDateTime) : this(media, legicCardConfiguration, null, cardLinkDateTime)
        {
        }

        public ValidateCardLinkTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, CardLinkDateTime cardLinkDateTime) : this(media, legicCardConfiguration, stamp, null, cardLinkDateTime, null)
        {
        }

        public ValidateCardLinkTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp,
            uint? offset, CardLinkDateTime cardLinkDateTime, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
        {
            // Kept for the write step, which is queued later from AnalyzeTaskData rather than in
            // the constructor.
            _CardLinkDateTime = cardLinkDateTime;
            _Media = media;
            _LegicSecuritySettings = legicSecuritySettingsWithoutKeys;

            _FoundMigrationSegment = null;
            _FirstFoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<CardLinkSegment>(legicCardConfiguration, stamp, offset);
            _FoundSegment = _FirstFoundSegment;
            // On multi-app media, a card-link part inside a subdivided (migration) segment takes
            // precedence over a standalone card-link segment.
            if (media.Technology == MediaTechnology.LegicMultiAppMedia)
            {
                _FoundMigrationSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegmentPartInSubDividedSegment<CardLinkSegment>(legicCardConfiguration, stamp, offset);
                if (_FoundMigrationSegment != null)
                {
                    _FoundSegment = _FoundMigrationSegment;
                }
            }

            // When no segment is found nothing is queued, and the write never happens.
            if (_FoundSegment != null)
            {
                // If a migration segment is found but is not a SubDividedSegment, control falls
                // through to the standalone check on the first found segment. If neither branch
                // matches, nothing is queued.
                if (_FoundMigrationSegment != null && _FoundMigrationSegment is SubDividedSegment)
                {
                    _IsSubdividedSegment = true;
                    AddTask(new HasSegmentTask<CardLinkSegment>(media, legicCardConfiguration, _FoundMigrationSegment));
                }
                else if (_FirstFoundSegment is CardLinkSegment)
                {
                    _IsCardLinkSegment = true;
                    AddTask(new HasSegmentTask<CardLinkSegment>(media, legicCardConfiguration, _FirstFoundSegment));
                }
            }
        }

        /// <summary>
        /// Handles the two subtasks in order: the existence check, and then the write it may queue.
        /// Any other task goes to the base class.
        /// </summary>
        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is HasSegmentTask<CardLinkSegment>)
            {
                if (_IsSubdividedSegment)
                {
                    // Only one of the two flags is set per run. For example, on multi-app media
                    // with a subdivided match, _IsSubdividedSegment is true, and a true result
                    // here queues the write against the migration segment.
                    _HasMigrationSegment = (executedTask as HasSegmentTask<CardLinkSegment>).TaskResultValue;
                }
                else if (_IsCardLinkSegment)
                {
                    _HasFirstFoundSegment = (executedTask as HasSegmentTask<CardLinkSegment>).TaskResultValue;
                }
                // Runs after either existence check. If the segment is absent, no write is queued,
                // and the base class decides the outcome.
                AddWriteCardLinkValidationTask();
            }
            else if (executedTask is WriteCardLinkValidationTask)
            {
                WriteState writeState = (executedTask as WriteCardLinkValidationTask).TaskResultValue;
                // Both the batch result and the write state must report success. On failure the
                // write state is stored as the result.
                if (executedTask.BatchResult != Symelor.Shared.Common.Processing.ProcessResult.Successfully || writeState != WriteState.Successfully)
                {
                    // On success, TaskResultValue is not assigned in this method.
                    TaskResultValue = writeState;
                    return AnalyzeFeedback.Failed;
                }
                else
                {
                    return AnalyzeFeedback.Finished;
                }
            }
            return base.AnalyzeTaskData(executedTask);
        }

        private void AddWriteCardLinkValidationTask()
        {
            // Only a subdivided segment that actually contains a CardLinkSegment part is written.
            if (_HasMigrationSegment && _FoundMigrationSegment != null && _FoundMigrationSegment is SubDividedSegment)
            {
                // The existence check alone is not enough. The subdivided segment must also list a
                // part whose SegmentType is CardLinkSegment, or nothing is written.
                if ((_FoundMigrationSegment as SubDividedSegment).SegmentParts.FirstOrDefault(segPart => segPart.SegmentType == typeof(CardLinkSegment)) != null)
                {
                    AddTask(new WriteCardLinkValidationTask(_FoundMigrationSegment, _CardLinkDateTime, _LegicSecuritySettings));
                }
            }
            else if (_HasFirstFoundSegment && _FirstFoundSegment is CardLinkSegment)
            {
                AddTask(new WriteCardLinkValidationTask(_FirstFoundSegment, _CardLinkDateTime, _LegicSecuritySettings));
            }
        }
    }
}

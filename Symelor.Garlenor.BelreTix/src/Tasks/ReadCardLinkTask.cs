/*
 * Reads a card link from a transponder and exposes it as type T. The constructor looks up a card
 * link segment in the card configuration by stamp and offset; for Legic media it also looks for a
 * card link part inside a subdivided segment and prefers that. When the preferred segment is
 * subdivided, a segment existence check runs first and its result picks which read AddReadTask
 * queues; otherwise the read is queued at once. AnalyzeTaskData handles both subtask results and
 * decodes the read bytes into the result.
 */
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;
using System.Linq;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    public class ReadCardLinkTask<T> : MultiTask<T> where T : CardLink
    {
        #region attributes

        /// <summary>
        /// Segment found as a part of a subdivided segment; only looked up for Legic media,
        /// otherwise null.
        /// </summary>
        private BaseSegmentType _FoundMigrationSegment;
        /// <summary>
        /// Plain card link segment found by stamp and offset; used for the direct read path.
        /// </summary>
        private BaseSegmentType _FirstFoundSegment;
        /// <summary>
        /// Migration segment when one was found, else the first found segment.
        /// </summary>
        private BaseSegmentType _FoundSegment;
        private Media _Media;
        /// <summary>
        /// Result of the existence check; false until that check completes, so reads queued from
        /// the constructor take the direct path.
        /// </summary>
        private bool _HasSegment;
        private LegicSecuritySettings _LegicSecuritySettings;
        private uint? _Offset;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadCardLinkTask{T}" /> class.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="legicCardConfiguration">The legic card configuration.</param>
        public ReadCardLinkTask(Media media, LegicCardConfiguration legicCardConfiguration)
            : this(media, legicCardConfiguration, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadCardLinkTask{T}" /> class.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="legicCardConfiguration">The legic card configuration.</param>
        /// <param name="stamp">The organisation stamp.</param>
        public ReadCardLinkTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp)
            : this(media, legicCardConfiguration, stamp, null, null)
        {
        }

        /// <param name="media">The media.</param>
        /// <param name="legicCardConfiguration">The legic card configuration.</param>
        /// <param name="stamp">The organisation stamp.</param>
        /// <param name="offset">The address offset.</param>
        /// <param name="legicSecuritySettingsWithoutKeys">The legic security settings without keys. Keys are later injected in ETA. For HAL the keys are still inside this class.</param>
        public ReadCardLinkTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
        {
            _Media = media;
            _LegicSecuritySettings = legicSecuritySettingsWithoutKeys;
            _FoundMigrationSegment = null;
            _Offset = offset;

            // Null when the configuration has no matching card link segment; then nothing is
            // queued unless a migration segment is found.
            _FirstFoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments.CardLinkSegment>(legicCardConfiguration, stamp, offset);
            _FoundSegment = _FirstFoundSegment;

            if (media.Technology == MediaTechnology.Legic)
            {
                _FoundMigrationSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegmentPartInSubDividedSegment<Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments.CardLinkSegment>(legicCardConfiguration, stamp, offset);

                if (_FoundMigrationSegment != null)
                {
                    _FoundSegment = _FoundMigrationSegment;
                }
            }

            if (_FoundSegment != null)
            {
                // Direct read unless the migration result is an actual SubDividedSegment, which
                // needs the existence check first.
                if (_FoundMigrationSegment == null || !(_FoundMigrationSegment is SubDividedSegment))
                {
                    AddReadTask();
                }
                else
                {
                    AddTask(new HasSegmentTask<Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments.CardLinkSegment>(media, legicCardConfiguration, _FoundMigrationSegment, offset));
                }
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// After the existence check of the subdivided segment the read is queued; the read data
        /// becomes the card link when it decodes as T, else the result stays null.
        /// </summary>
        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            switch (executedTask)
            {
                case HasSegmentTask<Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments.CardLinkSegment> hasSegmentTask:
                {
                    // Stored before AddReadTask because that method chooses the subdivided or the
                    // direct read from this flag.
                    _HasSegment = hasSegmentTask.TaskResultValue;
                    AddReadTask();
                    // Continue lets the queued read run; if AddReadTask queued nothing, no read
                    // follows.
                    return AnalyzeFeedback.Continue;
                }
                case ReadTask readTask:
                {
                    if (readTask.TaskResultValue == null)
                    {
                        return AnalyzeFeedback.Failed;
                    }

                    CardLink cardLink;
                    // The result is set only when decoding succeeds and the decoded link is of
                    // type T; a link of another CardLink subtype becomes null through the as cast.
                    if (CardLink.TryDeserialize(readTask.TaskResultValue.ToArray(), out cardLink) == DeserializeInfo.OK)
                    {
                        TaskResultValue = cardLink as T;
                    }

                    // OK is returned whether or not decoding succeeded, so callers must check
                    // TaskResultValue.
                    return AnalyzeFeedback.OK;
                }
                default:
                {
                    return base.AnalyzeTaskData(executedTask);
                }
            }
        }

        /// <summary>
        /// Queues at most one read: from the card link part of the subdivided segment when it
        /// exists, otherwise from the plain card link segment.
        /// </summary>
        private void AddReadTask()
        {
            ReadTask readTask = null;

            // Create task to read source (HAL) with the migration, source segment(s) (offset/segment type)
            if (_HasSegment && _FoundMigrationSegment != null && _FoundMigrationSegment is SubDividedSegment)
            {
                // Picks the first part whose declared type is CardLinkSegment; if there is none,
                // no read is built in this branch.
                var cardLinkSegmentPart = ((_FoundMigrationSegment as SubDividedSegment).SegmentParts.FirstOrDefault(segPart => segPart.SegmentType == typeof(Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments.CardLinkSegment)));
                if (cardLinkSegmentPart != null)
                {
                    // The correct user key index is determined by the found organisation level (stamp)
                    var userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(_LegicSecuritySettings, _FoundMigrationSegment.StampData);

                    // Here _FoundSegment is the migration segment, so stamp and CRC settings come
                    // from the subdivided segment while the address comes from the part's offset.
                    readTask = new ReadTask(_Media.SelectedTransponder, _FoundSegment.StampData, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcType,
                        (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcFlagsPrime, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcAdress, cardLinkSegmentPart.Offset, null, userKeyIndex);
                }
            }
            else if (!_HasSegment && _FirstFoundSegment is Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments.CardLinkSegment)
            {
                // Fallback when the subdivided segment is absent or was never checked; reads at
                // _Offset, which becomes 0 when no offset was given.
                var userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(_LegicSecuritySettings, _FirstFoundSegment.StampData);
                readTask = new ReadTask(_Media.SelectedTransponder, _FirstFoundSegment.StampData, (_FirstFoundSegment as DataAndLegicAccessBaseSegmentType).CrcType,
                        (_FirstFoundSegment as DataAndLegicAccessBaseSegmentType).CrcFlagsPrime, (_FirstFoundSegment as DataAndLegicAccessBaseSegmentType).CrcAdress, (ushort)_Offset.GetValueOrDefault(), null, userKeyIndex);
            }

            // No task is queued when neither branch matched, for example when only a
            // non-subdivided migration segment exists and no plain card link segment was found.
            if (readTask != null)
            {
                AddTask(readTask);
            }
        }

        #endregion
    }
}

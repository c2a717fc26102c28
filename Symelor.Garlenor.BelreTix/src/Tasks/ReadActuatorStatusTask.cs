using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.ActuatorStatus;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    /// <summary>
    /// Reads the first configured actuator status segment matching the stamp and offset, and turns
    /// its bytes into an ActuatorStatus.
    /// </summary>
    public class ReadActuatorStatusTask : MultiTask<ActuatorStatus>
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadActuatorStatusTask"/> class.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="legicCardConfiguration">The legic card configuration.</param>
        public ReadActuatorStatusTask(Media media, LegicCardConfiguration legicCardConfiguration)
           : this(media, legicCardConfiguration, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadActuatorStatusTask" /> class.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="legicCardConfiguration">The legic card configuration.</param>
        /// <param name="stamp">The organisation stamp.</param>
        public ReadActuatorStatusTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp)
            : this(media, legicCardConfiguration, stamp, null, null)
        {
        }

        /// <param name="media">The media.</param>
        /// <param name="legicCardConfiguration">The legic card configuration.</param>
        /// <param name="stamp">The organisation stamp.</param>
        /// <param name="offset">The address offset.</param>
        /// <param name="legicSecuritySettingsWithoutKeys">The legic security settings without keys. Keys are later injected in ETA. For HAL the keys are still inside this class.</param>
        public ReadActuatorStatusTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
        {
            var foundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<ActuatorStatusSegment>(legicCardConfiguration, stamp, offset);

            // With no matching segment, no read is queued and no result is produced.
            if (foundSegment != null)
            {
                // The correct user key index is determined by the found organisation level (stamp)
                var userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, foundSegment.StampData);

                // The segment must derive from DataAndLegicAccessBaseSegmentType for the casts to
                // work. A null offset reads from address 0, and the ushort cast keeps only the low
                // 16 bits.
                AddTask(new ReadTask(media.SelectedTransponder, foundSegment.StampData, (foundSegment as DataAndLegicAccessBaseSegmentType).CrcType,
                    (foundSegment as DataAndLegicAccessBaseSegmentType).CrcFlagsPrime, (foundSegment as DataAndLegicAccessBaseSegmentType).CrcAdress, (ushort)offset.GetValueOrDefault(), userKeyIndex));
            }
        }

        #endregion

        #region methods

        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            ReadTask readTask = executedTask as ReadTask;

            if (readTask != null)
            {
                List<byte> actuatorStatus = readTask.TaskResultValue;

                // A null read result marks the task as failed. An empty list is still accepted and
                // converted.
                if (actuatorStatus != null)
                {
                    TaskResultValue = new ActuatorStatus(actuatorStatus.ToArray());
                    return AnalyzeFeedback.Success;
                }

                return AnalyzeFeedback.Failed;
            }

            return base.AnalyzeTaskData(executedTask);
        }

        #endregion
    }
}

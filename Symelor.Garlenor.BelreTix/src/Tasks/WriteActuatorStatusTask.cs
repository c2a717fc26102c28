/*
 * Writes a serialized ActuatorStatus into the card's actuator status segment. The constructor
 * finds the segment, optionally narrowed by stamp and offset, gets its user key index and queues a
 * HasSegmentTask. If the segment exists, a WriteTask puts the data at the offset. If it does not
 * exist and write-only mode is off, an AddSegmentTask creates it with the data as content. In
 * write-only mode a missing segment restarts the batch. The result is an Enum that holds the
 * failing WriteState or AddSegmentState and is left unset on success.
 */
#region Using

using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.ActuatorStatus;
using Symelor.Garlenor.LegicAdvant2000;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Common.Processing;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;

using System;
using System.Collections.Generic;

#endregion

namespace Symelor.Garlenor.BelreTix.Tasks {
    public class WriteActuatorStatusTask : MultiTask<Enum> {
        /// <summary>
        /// When true, a missing segment counts as an error instead of being created.
        /// </summary>
        private Boolean _DoOnlyWriteTask;
        private BaseSegmentType _FoundSegment;
        private Media _Media;
        private ActuatorStatus _ActuatorStatus;
        private UInt16? _UserKey;
        #region Segmentoffset
        /// <summary>
        /// Used both to narrow the segment lookup and as the write position; null is written as 0.
        /// </summary>
        private UInt32? _Offset;
        #endregion

        #region Constructors & Destructors

        public WriteActuatorStatusTask(Media media, LegicCardConfiguration legicCardConfiguration, ActuatorStatus actuatorStatus)
            : this(media, legicCardConfiguration, null, actuatorStatus) { }

        public WriteActuatorStatusTask(Media media, LegicCardConfiguration legicCardConfiguration, List<Byte> stamp, ActuatorStatus actuatorStatus)
            : this(media, legicCardConfiguration, stamp, actuatorStatus, false) { }

        public WriteActuatorStatusTask(Media media, LegicCardConfiguration legicCardConfiguration,
            List<Byte> stamp, ActuatorStatus actuatorStatus, Boolean doOnlyWriteTask)
            : this(media, legicCardConfiguration, stamp, null, actuatorStatus, doOnlyWriteTask, null) { }

        /// <summary>
        /// The shorter overloads reach here with a null offset, null security settings and
        /// doOnlyWriteTask false unless given.
        /// </summary>
        public WriteActuatorStatusTask(Media media, LegicCardConfiguration legicCardConfiguration,
            List<Byte> stamp, UInt32? offset, ActuatorStatus actuatorStatus, Boolean doOnlyWriteTask, LegicSecuritySettings legicSecuritySettingsWithoutKeys) {
            _DoOnlyWriteTask = doOnlyWriteTask;
            _ActuatorStatus = actuatorStatus;
            _Media = media;
            _Offset = offset;
            _FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<ActuatorStatusSegment>
                (legicCardConfiguration, stamp, offset);

            if (_FoundSegment != null) {
                _UserKey = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);
                // The existence check gets the whole configuration and the chosen segment; no
                // later task is queued when no segment was found.
                AddTask(new HasSegmentTask<ActuatorStatusSegment>(media, legicCardConfiguration, _FoundSegment));
            }
        }
        #endregion

        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask) {
            if (executedTask is HasSegmentTask<ActuatorStatusSegment>) {
                var hasSegmentTask = executedTask as HasSegmentTask<ActuatorStatusSegment>;

                if (hasSegmentTask.TaskResultValue) {
                    // The offset is cast to UInt16, which in an unchecked context keeps only the
                    // low 16 bits, so 65536 would become 0. The status is serialized anew for each
                    // queued task.
                    AddTask(new WriteTask(_Media.SelectedTransponder, _FoundSegment.StampData,
                                          new List<Byte>(_ActuatorStatus.Serialize()), (UInt16)_Offset.GetValueOrDefault(),
                                          ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcType,
                                          ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcAdress, _UserKey));
                } else if(!_DoOnlyWriteTask) {
                        // Adding a segment uses the full serialized status as its content and
                        // ignores the offset.
                        AddTask(new AddSegmentTask(_Media.SelectedTransponder, _FoundSegment, new List<Byte>(_ActuatorStatus.Serialize()), _UserKey));
                } else
                    return AnalyzeFeedback.RestartOnError;
            } else if (executedTask is WriteTask) {
                var writeTask = executedTask as WriteTask;
                var writeResult = writeTask.TaskResultValue;

                // Success needs both a Done batch result and WriteState.Ok; a Done batch with any
                // other write state still fails.
                if (writeTask.BatchResult == ProcessResult.Done && writeResult == WriteState.Ok) {
                    return AnalyzeFeedback.Done;
                }

                // The failing write state is exposed as the result so callers can see why the
                // write failed.
                TaskResultValue = writeResult;
                return AnalyzeFeedback.RestartOnError;
            } else if (executedTask is AddSegmentTask) {
                var addSegmentTask = executedTask as AddSegmentTask;
                var addSegmentState = addSegmentTask.TaskResultValue;

                // Creation likewise needs both a Done batch and the Added state.
                if (addSegmentTask.BatchResult == ProcessResult.Done && addSegmentState == AddSegmentState.Added) {
                    return AnalyzeFeedback.Done;
                }

                // The failing add state is stored the same way a write failure is.
                TaskResultValue = addSegmentState;
                return AnalyzeFeedback.RestartOnError;
            }

            // Tasks not handled above get the base handling.
            return base.AnalyzeTaskData(executedTask);
        }
    }
}

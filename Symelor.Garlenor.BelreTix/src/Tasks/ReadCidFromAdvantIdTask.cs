/*
 * Reads a card ID from the first AdvantID segment in a LEGIC card configuration, optionally chosen
 * by stamp. The constructor finds the segment, looks up a user key index for its stamp and queues
 * one ReadTask with the segment's stamp and CRC settings. When that read finishes, AnalyzeTaskData
 * turns five of the returned bytes into a CID tagged with its encoding and the segment stamp, or
 * asks for a restart on short or null data.
 */
#region Using

using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.LegicAdvant2000;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;

#endregion

namespace Symelor.Garlenor.BelreTix.Tasks {
    /// <summary>
    /// Reads the card ID from the Advant ID segment, a 5-byte ID that follows one leading byte.
    /// </summary>
    public class ReadCidFromAdvantIdTask : MultiTask<CID> {
        /// <summary>
        /// Kept so the result can carry the segment's stamp. It is null when no AdvantID segment
        /// matched, and then no ReadTask exists to reach the code that uses it.
        /// </summary>
        private BaseSegmentType _FoundSegment;

        #region Constructors & Destructors

        /// <summary>
        /// The shorter overloads forward to the four-argument constructor with null for the stamp
        /// or security settings they omit.
        /// </summary>
        public ReadCidFromAdvantIdTask(Media media, LegicCardConfiguration legicCardConfiguration)
            : this(media, legicCardConfiguration, null, null) { }
        public ReadCidFromAdvantIdTask(Media media, LegicCardConfiguration legicCardConfiguration, List<Byte> stamp)
            : this(media, legicCardConfiguration, stamp, null) { }
        public ReadCidFromAdvantIdTask(Media media, LegicCardConfiguration legicCardConfiguration, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
            : this(media, legicCardConfiguration, null, legicSecuritySettingsWithoutKeys) { }
        /// <summary>
        /// Without a configured AdvantID segment no subtask is queued.
        /// </summary>
        public ReadCidFromAdvantIdTask(Media media, LegicCardConfiguration legicCardConfiguration, List<Byte> stamp, LegicSecuritySettings legicSecuritySettingsWithoutKeys) {
            _FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<AdvantIDSegment>(legicCardConfiguration, stamp);
            if (_FoundSegment != null)
            {
                // The index is looked up by the found segment's stamp and may be null; it is
                // handed to the read unchanged.
                UInt16? userKey = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);
                // The casts reach the CRC type, flags and address that the read uses along with
                // the stamp.
                AddTask(new ReadTask(media.SelectedTransponder, _FoundSegment.StampData, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcType, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcFlagsPrime, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcAdress, userKey));
            }
        }
        #endregion

        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask) {
            if (executedTask is ReadTask) {
                // For a 7-byte result b0 to b6, the ID takes b1 to b5 and ignores b0 and b6.
                var resultData = (executedTask as ReadTask).TaskResultValue;

                // Null data and data shorter than 6 bytes are rejected here and lead to a restart.
                if (resultData != null && resultData.Count >= 6) {
                    //skip first byte
                    CID value = new CID(resultData.GetRange(1, 5).ToArray(), false);
                    value.Encoding = CidEncoding.KSW_9x12_Clear;
                    // The ID records the stamp of the segment it was read from.
                    value.Stamp = _FoundSegment.StampData;
                    TaskResultValue = value;
                    return AnalyzeFeedback.Done;
                }
                else return AnalyzeFeedback.RestartOnError;
            }
            // Subtasks other than ReadTask go to the base class's handling.
            return base.AnalyzeTaskData(executedTask);
        }
    }
}

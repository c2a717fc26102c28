/*
 * Reads a CID from the first KGH segment found in a Legic card configuration by chaining
 * transponder tasks. The constructor looks up the segment, optionally narrowed by a stamp,
 * together with the user key index for that segment. If a segment is found, it queues a
 * GetSegmentInfoTask. When that task finishes, the segment's data length decides which ReadTask is
 * queued. When the read finishes, its first three bytes become the result. The constructor and
 * AnalyzeTaskData share state through _FoundSegment, _Media and _UserKey, and no subtask is queued
 * at all when no segment matches.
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
    public class ReadCidFromKghTask : MultiTask<CID> {
        /// <summary>
        /// Segment chosen in the constructor, or null when none matches; it is only dereferenced in
        /// handlers for subtasks that are queued when it was found.
        /// </summary>
        private BaseSegmentType _FoundSegment;
        private Media _Media;
        /// <summary>
        /// User key index for the segment's stamp, handed unchanged to whichever ReadTask is
        /// queued; it may be null.
        /// </summary>
        private UInt16? _UserKey;

        #region Constructors & Destructors

        public ReadCidFromKghTask(Media media, LegicCardConfiguration legicCardConfiguration)
            : this(media, legicCardConfiguration, null, null) { }
        public ReadCidFromKghTask(Media media, LegicCardConfiguration legicCardConfiguration, List<Byte> stamp)
            : this(media, legicCardConfiguration, stamp, null) { }
        public ReadCidFromKghTask(Media media, LegicCardConfiguration legicCardConfiguration, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
            : this(media, legicCardConfiguration, null, legicSecuritySettingsWithoutKeys) { }
        /// <summary>
        /// Every shorter overload forwards here with null for the stamp and/or security settings;
        /// how a null stamp affects the lookup is up to FirstOrDefaultSegment.
        /// </summary>
        public ReadCidFromKghTask(Media media, LegicCardConfiguration legicCardConfiguration, List<Byte> stamp, LegicSecuritySettings legicSecuritySettingsWithoutKeys) {
            _Media = media;
            _FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<KGHSegment>(legicCardConfiguration, stamp);
            if (_FoundSegment != null)
            {
                _UserKey = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);
                AddTask(new GetSegmentInfoTask(media.SelectedTransponder, _FoundSegment.StampData));
            }
        }
        #endregion

        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask) {
            if (executedTask is GetSegmentInfoTask) {
                var result = (executedTask as GetSegmentInfoTask).TaskResultValue;

                if (result != null) {
                    // Picks the larger read only when the segment holds at least 7 data bytes and
                    // the media has more than one entry; for example, DataLength 10 with two
                    // entries queues the ReadTask built with 7, 0, 7.
                    if (result.DataLength >= 7 && _Media.Count > 1) {
                        // MCM1 has more then one layer
                        AddTask(new ReadTask(_Media.SelectedTransponder
                                            , _FoundSegment.StampData

                                            , ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcType
                                            , ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcFlagsPrime
                                            , (UInt16)7, (UInt16)0, (UInt16)7, _UserKey));
                        
                    }
                    else if (result.DataLength >= 3) {
                        // Otherwise a segment of 3 or more bytes gets the read built with 3, 0, 3;
                        // for example, DataLength 10 on a single-entry media lands here. A null
                        // result or fewer than 3 bytes queues nothing and falls through to the
                        // base handling.
                        AddTask(new ReadTask(_Media.SelectedTransponder
                                            , _FoundSegment.StampData

                                            , ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcType
                                            , ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcFlagsPrime
                                            , (UInt16)3, (UInt16)0, (UInt16)3, _UserKey));
                    }
                }
            } else if (executedTask is ReadTask) {
                // Both read variants are handled here, so the 7-byte layout is checked with the
                // same rule as the 3-byte one.
                var resultData = (executedTask as ReadTask).TaskResultValue;

                if (resultData != null && resultData.Count >= 3) {
                    // Only bytes 0 to 2 become the CID, even after the 7-value read. The
                    // constructor flag is false here, while the Legic access variant passes true.
                    CID value = new CID(resultData.GetRange(0, 3).ToArray(), false);
                    value.Encoding = CidEncoding.KSW_9x12_Clear;
                    value.Stamp = _FoundSegment.StampData;
                    TaskResultValue = value;
                    // Finishes on a valid read; a null or shorter result restarts the batch
                    // instead.
                    return AnalyzeFeedback.Done;
                }
                else return AnalyzeFeedback.RestartOnError;
            }
            // Tasks handled above without an explicit return, such as GetSegmentInfoTask, end up
            // here too.
            return base.AnalyzeTaskData(executedTask);
        }
    }
}

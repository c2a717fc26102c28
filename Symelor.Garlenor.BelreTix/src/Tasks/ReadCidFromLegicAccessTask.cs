/*
 * Reads a CID from the first Legic access segment in a Legic card configuration. The constructor
 * looks up the segment, optionally narrowed by a stamp, and the user key index for it. It then
 * queues a single ReadTask that locates the segment on the card by its stamp and checks it with
 * the segment's CRC settings. AnalyzeTaskData turns the first CID.CIDLength bytes of that read
 * into the result. Unlike the KGH variant, no segment info step comes first, and nothing is queued
 * when no segment matches.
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
    public class ReadCidFromLegicAccessTask : MultiTask<CID> {
        /// <summary>
        /// Segment matched in the constructor; its stamp is copied onto the resulting CID.
        /// </summary>
        private BaseSegmentType _FoundSegment;

        #region Constructors & Destructors

        public ReadCidFromLegicAccessTask(Media media, LegicCardConfiguration legicCardConfiguration)
            : this(media, legicCardConfiguration, null, null) { }
        public ReadCidFromLegicAccessTask(Media media, LegicCardConfiguration legicCardConfiguration, List<Byte> stamp)
            : this(media, legicCardConfiguration, stamp, null) { }
        public ReadCidFromLegicAccessTask(Media media, LegicCardConfiguration legicCardConfiguration, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
            : this(media, legicCardConfiguration, null, legicSecuritySettingsWithoutKeys) { }
        /// <summary>
        /// Every shorter overload forwards here, passing null for whatever it omits.
        /// </summary>
        public ReadCidFromLegicAccessTask(Media media, LegicCardConfiguration legicCardConfiguration, List<Byte> stamp, LegicSecuritySettings legicSecuritySettingsWithoutKeys) {
            _FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<LegicAccessSegment>(legicCardConfiguration, stamp);
            if (_FoundSegment != null)
            {
                UInt16? userKey = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);
                // The segment is searched by content: the search string is the segment's stamp,
                // its length is the stamp's byte count, and StampLengthPrime is
                // ReadTask.SearchSegmentLength. The segment's CrcAdress fills both address
                // arguments, and the user key may be null.
                AddTask(new ReadTask(media.SelectedTransponder, LegicSegmentType.LegicAccess, new StandardSegmentData { SearchStringLength = _FoundSegment.StampData.Count, StampLengthPrime = ReadTask.SearchSegmentLength, SearchStringList = _FoundSegment.StampData }, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcType, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcFlagsPrime, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcAdress, ((DataAndLegicAccessBaseSegmentType)_FoundSegment).CrcAdress, null, userKey));
            }
        }
        #endregion

        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask) {
            if (executedTask is ReadTask) {
                var resultData = (executedTask as ReadTask).TaskResultValue;

                // Needs at least CID.CIDLength bytes; anything shorter, or a null result, restarts
                // the batch.
                if (resultData != null && resultData.Count >= CID.CIDLength) {
                    // Extra bytes past CID.CIDLength are ignored. The flag passed to CID is true
                    // here, where the KGH variant passes false.
                    CID value = new CID(resultData.GetRange(0, (int)CID.CIDLength).ToArray(), true);
                    value.Encoding = CidEncoding.Legic_9x12_Clear;
                    value.Stamp = _FoundSegment.StampData;
                    TaskResultValue = value;
                    return AnalyzeFeedback.Done;
                } else return AnalyzeFeedback.RestartOnError;
            }
            // Any task other than ReadTask gets the base handling.
            return base.AnalyzeTaskData(executedTask);
        }
    }
}

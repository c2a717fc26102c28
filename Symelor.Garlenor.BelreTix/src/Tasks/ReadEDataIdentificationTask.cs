/*
 * Reads a card's EDataIdentification record by finding its segment in the card configuration and
 * reading that segment from the media's selected transponder. The constructor picks the first
 * EDataIdentificationSegment that fits the stamp and offset. It looks up a user key index for that
 * segment's stamp and queues one ReadTask with the segment's stamp and CRC settings. The found
 * segment stays in a field so the result handler can stamp the decoded CID and compare the
 * customer number with the configured one.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.EDataIdentification;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using System.Collections.Generic;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    public class ReadEDataIdentificationTask : MultiTask<EDataIdentification>
    {
        /// <summary>
        /// Set once in the constructor and null when no segment matches; in that case no ReadTask
        /// is queued.
        /// </summary>
        BaseSegmentType _FoundSegment;

        /// <summary>
        /// Passes null for the stamp, the offset and the security settings.
        /// </summary>
        public ReadEDataIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration)
            : this(media, legicCardConfiguration, null)
        {
        }
        public ReadEDataIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration,
            List<byte> stamp) : this(media, legicCardConfiguration, stamp, null, null)
        {
        }


        /// <summary>
        /// legicSecuritySettingsWithoutKeys is used only to derive the user key index handed to
        /// ReadTask, and may be null through the shorter constructors.
        /// </summary>
        public ReadEDataIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration,
            List<byte> stamp, uint? offset, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
        {
            _FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<EDataIdentificationSegment>(legicCardConfiguration, stamp, offset);
            if (_FoundSegment != null)
            {
                ushort? userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);
                AddTask(new ReadTask(media.SelectedTransponder, (_FoundSegment as DataAndLegicAccessBaseSegmentType).StampData,
                    (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcType, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcFlagsPrime, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcAdress, userKeyIndex));
            }
        }

        /// <summary>
        /// A null read fails the task, while non-null data always finishes it. The result is null
        /// when the bytes do not deserialize, or when the decoded record has a CID and its customer
        /// number differs from the segment's. So Finished with a null result means the data was
        /// read but not accepted.
        /// </summary>
        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is ReadTask)
            {
                List<byte> result = (executedTask as ReadTask).TaskResultValue;
                if (result != null)
                {
                    EDataIdentification eDataIdentification = null;
                    if (EDataIdentification.TryDeserialize(result.ToArray(), out eDataIdentification) != DeserializeInfo.Successfully)
                    {
                        // Drops any partly filled object after an unsuccessful deserialize, so
                        // only fully decoded records reach the checks below.
                        eDataIdentification = null;
                    }
                    if (eDataIdentification != null && eDataIdentification.CID != null)
                    {
                        // Copies the found segment's stamp into a new list, so later changes to
                        // the CID stamp leave the segment's StampData untouched.
                        eDataIdentification.CID.Stamp = new List<byte>(_FoundSegment.StampData);
                        // A record whose customer number bytes differ from the segment's
                        // configured CustomerNumber is discarded even though it decoded.
                        if (!eDataIdentification.CustomerNumber.Value.IsEqual((_FoundSegment as EDataIdentificationSegment).CustomerNumber.ToArray()))
                        {
                            eDataIdentification = null;
                        }
                    }
                    TaskResultValue = eDataIdentification;
                    return AnalyzeFeedback.Finished;
                }
                else
                {
                    return AnalyzeFeedback.Failed;
                }
            }
            return base.AnalyzeTaskData(executedTask);
        }
    }
}

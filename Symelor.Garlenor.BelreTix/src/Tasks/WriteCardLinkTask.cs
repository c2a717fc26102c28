using System;
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.Common.Enumerations;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.CardLink;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.DTO.Timing;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using nProcess = Symelor.Shared.Common.Processing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    /// <summary>
    /// Writes a specific cardlink/machinelink.
    /// </summary>
    public class WriteCardLinkTask : MultiTask<Enum>
    {
        #region Private data
        private bool _DoOnlyWriteTask = false; //When true, the segment will be overwritten without being deleted by the CMP software first. This means, results will differ. Explanation: When false, a segment will be deleted first, automatically returning data back to "factory" state.
        private BaseSegmentType _FoundMigrationSegment = null;
        private BaseSegmentType _FirstFoundSegment = null;
        private BaseSegmentType _FoundSegment = null;
        private Media _Media = null;
        private CardLink _CardLink = null;
        private CardLinkDateTime _ValidatedValidationStamp = null;
        private uint? _Offset = null;
        private int? _TotalBytesToWrite = null;
        private bool _IsSubdividedSegment = false; //Is it a subdivided segment we have found
        private bool _IsCardLinkSegment = false; //Is it a cardlink segment we have found
        private bool _HasMigrationSegment = false; //Does the subdivided segment where we found our partition have the partition we need
        private bool _HasFirstFoundSegment = false; //Does the found cardlink segment exists
        private LegicSecuritySettings _LegicSecuritySettings = null;
        private LegicCardConfiguration _LegicCardConfiguration = null;
        #endregion

        #region Constructor(s)
        public WriteCardLinkTask(Media media, LegicCardConfiguration legicCardConfiguration, CardLink cardLink) : this(media, legicCardConfiguration, null, cardLink) { }
        public WriteCardLinkTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, CardLink cardLink) : this(media, legicCardConfiguration, stamp, cardLink, false) { }
        /// <summary>
        /// The shorter constructors chain to the full one with no stamp, no offset,
        /// _DoOnlyWriteTask false, no security settings and no total byte count.
        /// </summary>
        public WriteCardLinkTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, CardLink cardLink, bool doOnlyWriteTask) : this(media, legicCardConfiguration, stamp, null, cardLink, doOnlyWriteTask, null) { } // Old constructor kept for backward compatibility
        public WriteCardLinkTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, CardLink cardLink, bool doOnlyWriteTask, LegicSecuritySettings legicSecuritySettingsWithoutKeys) : this(media, legicCardConfiguration, stamp, offset, cardLink, doOnlyWriteTask, legicSecuritySettingsWithoutKeys, null) { } // Old constructor kept for backward compatibility
        public WriteCardLinkTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, CardLink cardLink, bool doOnlyWriteTask, LegicSecuritySettings legicSecuritySettingsWithoutKeys, int? totalBytesToWrite)
        {
            _LegicCardConfiguration = legicCardConfiguration;
            _DoOnlyWriteTask = doOnlyWriteTask;
            _CardLink = cardLink;
            _Media = media;
            _LegicSecuritySettings = legicSecuritySettingsWithoutKeys;
            _FoundMigrationSegment = null;
            _Offset = offset;
            _TotalBytesToWrite = totalBytesToWrite;

            // The offset narrows which card link segment is matched, and the same offset is used
            // for the write.
            _FirstFoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<CardLinkSegment>(legicCardConfiguration, stamp, offset); //Find the segment needed to handle this cardlink (migration or direct LegicSegment).
            _FoundSegment = _FirstFoundSegment; //Set first found segment in case no migration segment has been found

            // The search for a migration part inside a subdivided segment is done only for
            // Legic4096 media. All other technologies use the first found segment directly.
            if (media.Technology == MediaTechnology.Legic4096) //Check if we need to look for a migration segment
            {
                _FoundMigrationSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegmentPartInSubDividedSegment<CardLinkSegment>(legicCardConfiguration, stamp, offset); //Search for a partition in a subdivided segment who has the migration bit set to true
                if (_FoundMigrationSegment != null) //Found a migration seg
                    _FoundSegment = _FoundMigrationSegment; //Set migration found as primary target
            }

            if (_FoundSegment != null) //A segment was found (migration and/or cardlink)
            {
                // When no migration segment was found, the first found segment is checked only if
                // it is a CardLinkSegment. If neither case applies, no existence check is queued.
                if (_FoundMigrationSegment != null && _FoundMigrationSegment is SubDividedSegment) //Is migration segment and set to subdivided -> Check if it already exists
                {
                    _IsSubdividedSegment = true; //This is a subdivided segment
                    // The offset is passed on for the migration segment but not for the direct
                    // card link segment check.
                    AddTask(new HasSegmentTask<CardLinkSegment>(media, legicCardConfiguration, _FoundMigrationSegment, offset)); //Check for segment existence
                }
                else if (_FirstFoundSegment is CardLinkSegment) //Is it a cardlink segment (Subdivided or 4k/ 1k) and these cannot have a migration bit.
                {
                    _IsCardLinkSegment = true; //This is a cardlink segment
                    AddTask(new HasSegmentTask<CardLinkSegment>(media, legicCardConfiguration, _FirstFoundSegment)); //Check for segment existence
                }
            }
        }
        #endregion

        #region Protected override methods
        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is HasSegmentTask<CardLinkSegment>) //What type of task has been executed?
            {
                if (_IsSubdividedSegment) //If this is a migration subdivided segment
                    _HasMigrationSegment = (executedTask as HasSegmentTask<CardLinkSegment>).TaskResultValue; //Does this migration segment subdivided already exist?
                else if (_IsCardLinkSegment) //If this is a cardlink segment
                    _HasFirstFoundSegment = (executedTask as HasSegmentTask<CardLinkSegment>).TaskResultValue; //Does this cardlink segment already exist?

                // AddWriteTask returns ExecuteEpilogue only from its final else branch. Every
                // branch that queues a task returns Continue.
                if (AddWriteTask() == AnalyzeFeedback.ExecuteEpilogue) //Add write task or add segment task with write task
                    return AnalyzeFeedback.ExecuteEpilogue; //We already have something to write, so we may cancel this firstly added task.
            }
            else if (executedTask is WriteTask) //After writing, do the next step
            {
                // A failure is either a batch result other than Succeeded or a write state other
                // than Ok. The state is passed on as this task's result in both cases.
                WriteState taskResultValue = (executedTask as WriteTask).TaskResultValue;
                if (executedTask.BatchResult != nProcess.ProcessResult.Succeeded || taskResultValue != WriteState.Ok) //Error?
                {
                    base.TaskResultValue = taskResultValue; //Pass on error
                    return AnalyzeFeedback.ExecuteEpilogue; //Cancel
                }

                // This runs only after a WriteTask. The AddSegmentTask paths end with Done, so a
                // newly created segment never gets a separate validation stamp write.
                if (_CardLink is CardLinkBaseAccessAndTemporaryMaster) //Also validate the validation time stamp for the base access/ temp master
                {
                    if (_IsSubdividedSegment) //Migration subdivided segment
                        AddTask(new WriteCardLinkValidationTask(_FoundMigrationSegment, _ValidatedValidationStamp, _LegicSecuritySettings, _Offset));
                    else if (_IsCardLinkSegment) //Regular cardlink segment
                        AddTask(new WriteCardLinkValidationTask(_FirstFoundSegment, _ValidatedValidationStamp, _LegicSecuritySettings, _Offset));
                }
            }
            else if (executedTask is AddSegmentTask) //After writing, do the next step
            {
                // Any failure while creating the segment stops the task and reports the
                // AddSegmentState. On success the task is Done, with no further steps.
                AddSegmentState taskResultValue = (executedTask as AddSegmentTask).TaskResultValue;
                if (executedTask.BatchResult != nProcess.ProcessResult.Succeeded || taskResultValue != AddSegmentState.Ok) //Error?
                {
                    base.TaskResultValue = taskResultValue; //Pass on error
                    return AnalyzeFeedback.ExecuteEpilogue; //Cancel
                }

                return AnalyzeFeedback.Done;
            }
            else if (executedTask is WriteCardLinkValidationTask)
            {
                // This is the last step for base access / temporary master card links. Its write
                // state becomes the task result on failure.
                WriteState taskResultValue = (executedTask as WriteCardLinkValidationTask).TaskResultValue;
                if (executedTask.BatchResult != nProcess.ProcessResult.Succeeded || taskResultValue != WriteState.Ok) //Error?
                {
                    base.TaskResultValue = taskResultValue; //Pass on error
                    return AnalyzeFeedback.ExecuteEpilogue; //Cancel
                }

                return AnalyzeFeedback.Done;
            }

            return base.AnalyzeTaskData(executedTask);
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Picks the first applicable action in this order: write into an existing migration part,
        /// write into an existing card link segment, create the subdivided segment, check the
        /// direct segment, or create the segment. It returns Continue whenever a task was queued.
        /// </summary>
        private AnalyzeFeedback AddWriteTask()
        {
            // _HasMigrationSegment can only become true when the existence check ran on the
            // subdivided migration segment.
            if (_HasMigrationSegment && _FoundMigrationSegment != null && _FoundMigrationSegment is SubDividedSegment) //Found cardlink migration segment + Subdivided?
            {
                SegmentPart segPart = (_FoundMigrationSegment as SubDividedSegment).SegmentParts.FirstOrDefault(part => part.SegmentType == typeof(CardLinkSegment)); //Find cardlink part in subdivision
                if (segPart != null) //Found cardlink part?
                {
                    // The real validation stamp is kept aside and the card link's own stamp is
                    // reset to MinDateTime before serializing, so the main write never carries it.
                    // It is written afterwards by WriteCardLinkValidationTask, and only once the
                    // WriteTask has succeeded.
                    _ValidatedValidationStamp = CardLinkDateTime.MinDateTime; //Set default validation timestamp to prevent this from getting processed for base access / temporary master cardlinks

                    if (_CardLink is CardLinkBaseAccessAndTemporaryMaster) //Also validate the validation time stamp for the base access/ temp master
                    {
                        _ValidatedValidationStamp = (_CardLink as CardLinkBaseAccessAndTemporaryMaster).ValidationStamp;
                        (_CardLink as CardLinkBaseAccessAndTemporaryMaster).ValidationStamp = CardLinkDateTime.MinDateTime;
                    }

                    ushort? userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(_LegicSecuritySettings, _FoundMigrationSegment.StampData);

                    // The serialized length is the part's full Length, and the write
                    // starts at that Offset. Example: Length 64 and Offset 16 give 64 bytes
                    // written from byte 16.
                    AddTask(new WriteTask(_Media.SelectedTransponder, _FoundMigrationSegment.StampData, new List<byte>(_CardLink.Serialize((int)segPart.Length)), segPart.Offset, ((_FoundSegment as DataAndLegicAccessBaseSegmentType)).CrcType, ((_FoundSegment as DataAndLegicAccessBaseSegmentType)).CrcAdress, userKeyIndex));
                }
            }
            else if (_HasFirstFoundSegment && _FirstFoundSegment is CardLinkSegment) //Found cardlink standard segment
            {
                // Same hold-back as on the migration path: MinDateTime is the default, and the
                // real stamp replaces it only for base access / temporary master card links.
                _ValidatedValidationStamp = CardLinkDateTime.MinDateTime; //Set default validation timestamp to prevent this from getting processed for base access / temporary master cardlinks

                CardLink.Deserialize(_CardLink.Serialize());

                if (_CardLink is CardLinkBaseAccessAndTemporaryMaster) //Also validate the validation time stamp for the base access/ temp master
                {
                    _ValidatedValidationStamp = (_CardLink as CardLinkBaseAccessAndTemporaryMaster).ValidationStamp;
                    (_CardLink as CardLinkBaseAccessAndTemporaryMaster).ValidationStamp = CardLinkDateTime.MinDateTime;
                }

                ushort? userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(_LegicSecuritySettings, _FirstFoundSegment.StampData);
                int dataLength = (_FirstFoundSegment as CardLinkSegment).SegmentDataLength;

                // A positive _TotalBytesToWrite replaces the segment's data length. Null, zero or
                // a negative value keeps SegmentDataLength.
                if (_TotalBytesToWrite.HasValue)
                {
                    if (_TotalBytesToWrite > 0)
                    {
                        dataLength = _TotalBytesToWrite.Value;
                    }
                }

                // The card link is serialized to fill the space from the offset to the end of the
                // data. Example: a data length of 64 and an offset of 8 gives 56 bytes, written
                // starting at byte 8.
                List<byte> dataToWrite = new List<byte>(_CardLink.Serialize(dataLength - (ushort)(_Offset ?? 0)));

                AddTask(new WriteTask(_Media.SelectedTransponder, _FirstFoundSegment.StampData, dataToWrite, (ushort)(_Offset ?? 0), ((_FirstFoundSegment as DataAndLegicAccessBaseSegmentType)).CrcType, ((_FirstFoundSegment as DataAndLegicAccessBaseSegmentType)).CrcAdress, userKeyIndex));
            }
            else if (_FoundMigrationSegment != null && _FoundMigrationSegment is SubDividedSegment && !_HasMigrationSegment && _FirstFoundSegment is SubDividedSegment && !_DoOnlyWriteTask) //Found migration sub-divided segment, doesn't have our cardlink segment and a sub-divided segment exists?
            {
                _FoundSegment = _FirstFoundSegment; //Write to non-migration sub-divided segment

                SegmentPart segPart = (_FoundSegment as SubDividedSegment).SegmentParts.FirstOrDefault(part => part.SegmentType == typeof(CardLinkSegment)); //Find cardlink part in subdivision
                if (segPart != null) //Found cardlink part?
                {
                    List<byte> dataToWrite = new List<byte>();
                    // The segment is created as a whole, so the payload starts with Offset zero
                    // bytes to place the card link inside its part. Example: Offset 16 and Length
                    // 32 give 16 zero bytes followed by 32 serialized bytes, 48 in total.
                    dataToWrite.AddRange(new byte[segPart.Offset]);
                    dataToWrite.AddRange(new List<byte>(_CardLink.Serialize((int)segPart.Length))); //The write length should include other SegmentParts already written in their locations, otherwise, they'll get deleted (as a test on 14/09/2023 has shown).

                    ushort? userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(_LegicSecuritySettings, _FoundSegment.StampData);

                    AddTask(new AddSegmentTask(_Media.SelectedTransponder, _FoundSegment, dataToWrite, userKeyIndex));
                }
            }
            else if (_FirstFoundSegment is CardLinkSegment && _IsSubdividedSegment && !_HasMigrationSegment) //This means we first found a subdivided segment but there's no migration segment in it + we have now found a direct LegicSegment but haven't checked for its existence
            {
                _IsSubdividedSegment = false; //Not a subdivided segment anymore,
                _IsCardLinkSegment = true; //It's a cardlink segment

                AddTask(new HasSegmentTask<CardLinkSegment>(_Media, _LegicCardConfiguration, _FirstFoundSegment)); //Check for segment existence
            }
            else if (!_DoOnlyWriteTask) //Everything has been checked and there's no segment written yet.
            {
                // _FoundSegment may still point to the migration segment at this point, so it is
                // reset to the first found segment before being cast to DataSegment.
                _FoundSegment = _FirstFoundSegment; //Select the first found segment -> This is done because if no migration segment has been found, this variable contains null

                ushort? userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(_LegicSecuritySettings, _FoundSegment.StampData);

                AddTask(new AddSegmentTask(_Media.SelectedTransponder, _FoundSegment, new List<byte>(_CardLink.Serialize((int)(_FoundSegment as DataSegment).SegmentDataLength)), userKeyIndex));
            }
            else //ERROR
            {
                // This is reached when nothing can be written or created, for example when
                // _DoOnlyWriteTask is set and no existing segment was found. The task then ends
                // without changing TaskResultValue.
                return AnalyzeFeedback.ExecuteEpilogue;
            }

            return AnalyzeFeedback.Continue;
        }
        #endregion
    }
}

/*
 * Writes a list of traceback items into a TracebackSegment on the selected transponder while
 * keeping the segment's slot count. After the HasSegmentTask, a missing segment is created with a
 * full layout: a four-byte header, then the items, then zero-filled 8-byte slots up to the slot
 * count derived from SegmentDataLength. An existing segment is read first with a ReadTask. The
 * slot count stored in its header then decides how many empty slots follow the items in the
 * WriteTask payload. A failed write or add stores its state as the result and ends the run.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.DTO.MediaApplications.Data.Traceback;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Common.Processing;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    public class WriteTracebackTask : MultiTask<Enum>
    {
        private readonly bool _DoOnlyWriteTask;
        private readonly BaseSegmentType _FoundSegment;
        private readonly Media _Media;
        /// <summary>
        /// Each item's BinaryData is appended unchanged, while the slot arithmetic below counts 8
        /// bytes per item.
        /// </summary>
        private readonly List<TracebackItem> _TracebackItems;
        private readonly ushort? _UserKey;

        public WriteTracebackTask(Media media, LegicCardConfiguration legicCardConfiguration, List<TracebackItem> tracebackItems)
            : this(media, legicCardConfiguration, null, tracebackItems)
        {
        }

        public WriteTracebackTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, List<TracebackItem> tracebackItems)
            : this(media, legicCardConfiguration, stamp, tracebackItems, false)
        {
        }

        public WriteTracebackTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, List<TracebackItem> tracebackItems, bool doOnlyWriteTask)
        {

        }

        /// <summary>
        /// Looks up the first TracebackSegment for the stamp and offset and resolves the user key
        /// index. If a segment is found, it queues the HasSegmentTask that starts the chain.
        /// </summary>
        public WriteTracebackTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, List<TracebackItem> tracebackItems, bool doOnlyWriteTask, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
        {
            _DoOnlyWriteTask = doOnlyWriteTask;
            _TracebackItems = tracebackItems;
            _Media = media;
            _FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<TracebackSegment>(legicCardConfiguration, stamp, offset);
            if (_FoundSegment == null)
                return;

            // if there is no security settings (no legic advant)
            _UserKey = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);
            AddTask(new HasSegmentTask<TracebackSegment>(media, legicCardConfiguration, _FoundSegment));
        }


        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is HasSegmentTask<TracebackSegment>)
            {
                if ((executedTask as HasSegmentTask<TracebackSegment>).TaskResultValue)
                {
                    // The segment is read before writing so that the slot count already stored in
                    // its header can be reused. This read passes CrcFlagsPrime as well as the CRC
                    // type and address.
                    AddTask(new ReadTask(_Media.SelectedTransponder, _FoundSegment.StampData, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcType,
                        (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcFlagsPrime, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcAdress, _UserKey));
                }
                else if (!_DoOnlyWriteTask)
                {
                    // With a SegmentDataLength of 84, this gives (84 - 4) / 8 = 10 slots. Integer
                    // division drops leftover bytes, so a length of 87 also gives 10.
                    uint numberOfItems = (uint)((_FoundSegment as TracebackSegment).SegmentDataLength - 4) / 8;
                    // If there are more items than slots, this yields 0 instead of an unsigned
                    // subtraction. With 10 slots and 3 items, 7 empty slots follow.
                    uint numberOfEmptyItemsRemaining = numberOfItems > (uint) _TracebackItems.Count ? numberOfItems - (uint) _TracebackItems.Count : 0;

                    List<byte> data = new List<byte>();

                    // The header holds, in order, a fixed 1, the slot count, the item count and a
                    // fixed 0.
                    data.Add(1);
                    data.Add((byte)numberOfItems);
                    data.Add((byte)_TracebackItems.Count);

                    data.Add(0);

                    foreach (TracebackItem item in _TracebackItems)
                        data.AddRange(item.BinaryData);

                    // With 3 items of 8 bytes each and 7 empty slots, the payload is 4 + 24 + 56 =
                    // 84 bytes, matching an 84-byte segment.
                    for (int i=0; i < numberOfEmptyItemsRemaining; i++)
                        data.AddRange(new byte[8]);

                    AddTask(new AddSegmentTask(_Media.SelectedTransponder, _FoundSegment, data, _UserKey));
                }
                else
                    return AnalyzeFeedback.Unrecoverable;
            }
            else if (executedTask is ReadTask)
            {
                List<byte> readData =  (executedTask as ReadTask).TaskResultValue;

                // A null read or one shorter than the 4-byte header stops the run without setting
                // TaskResultValue.
                if ((readData != null) && (readData.Count >= 4))
                {
                    List<byte> data = new List<byte>();
                    List<byte> header = readData.GetRange(0, 4);

                    // This payload leaves out the first two header bytes and starts with the item
                    // count and a zero, matching positions 2 and 3 of the layout built when the
                    // segment is added.
                    data.Add((byte) _TracebackItems.Count);
                    data.Add((byte) 0);

                    // Uses the slot count read from header[1] on the card, not one computed from
                    // SegmentDataLength. For example, a stored count of 10 with 4 items gives 6
                    // empty slots.
                    uint numberOfEmptyItemsRemaining = header[1] > (uint)_TracebackItems.Count ? header[1] - (uint)_TracebackItems.Count : 0;

                    foreach (TracebackItem item in _TracebackItems)
                        data.AddRange(item.BinaryData);

                    for (int i = 0; i < numberOfEmptyItemsRemaining; i++)
                        data.AddRange(new byte[8]);

                    AddTask(new WriteTask(_Media.SelectedTransponder, _FoundSegment.StampData, data, 2, _UserKey));
                }
                else return AnalyzeFeedback.Unrecoverable;
            }
            else if (executedTask is WriteTask)
            {
                var state = (executedTask as WriteTask).TaskResultValue;
                // A failed batch or a non-success write state is kept as the result and stops the
                // run.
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
                // Creating the segment is judged the same way, using AddSegmentState.
                if ((executedTask.BatchResult != ProcessResult.Success) || (state != AddSegmentState.Success))
                {
                    TaskResultValue = state;
                    return AnalyzeFeedback.Unrecoverable;
                }
                else
                    return AnalyzeFeedback.Processed;
            }
            // The ReadTask is handled above, and any other subtask type goes to the base class.
            return base.AnalyzeTaskData(executedTask);
        }
    }
}

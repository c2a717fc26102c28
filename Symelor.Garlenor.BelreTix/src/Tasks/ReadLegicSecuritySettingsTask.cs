/*
 * Reads the LEGIC security settings from the media's selected transponder in three chained steps.
 * A SearchSegmentTask yields a segment index, and a GetSegmentInfoTask for that index yields the
 * segment's stamp. A ReadTask on that stamp, extended by 0xF1, yields raw data that is
 * deserialized into LegicSecuritySettings. Each handler queues the next step, so the order is
 * fixed, and the media and the extended stamp are kept in fields between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.LegicAdvant2000;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.BelreTix.Tasks
{
    public class ReadLegicSecuritySettingsTask : MultiTask<LegicSecuritySettings>
    {
        Media _Media;
        List<byte> _StampData;

        public ReadLegicSecuritySettingsTask(Media media)
        {
            _Media = media;
            AddTask(new SearchSegmentTask(media.SelectedTransponder));
        }
        /// <summary>
        /// Branches on the type of the finished child task; each branch queues the next step, ends
        /// the task, or defers to the base handling.
        /// </summary>
        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
        {
            if (executedTask is SearchSegmentTask)
            {
                int segmentIndex = (executedTask as SearchSegmentTask).TaskResultValue;
                // An index of zero or below queues nothing further and falls through to the base
                // handling instead of failing here.
                if (segmentIndex > 0)
                {
                    AddTask(new GetSegmentInfoTask(_Media.SelectedTransponder, segmentIndex));
                }
            }
            else if (executedTask is GetSegmentInfoTask)
            {
                SegmentInfo segmentInfo = (executedTask as GetSegmentInfoTask).TaskResultValue;
                if (segmentInfo != null)
                {
                    _StampData = segmentInfo.StampData;
                    // The read uses the segment stamp with 0xF1 appended as its last byte; for
                    // example, the stamp 0x06, 0xF0 becomes 0x06, 0xF0, 0xF1.
                    _StampData.Add(0xF1);
                    AddTask(new ReadTask(_Media.SelectedTransponder, _StampData));
                }
                else
                {
                    return AnalyzeFeedback.Failed;
                }
            }
            else if (executedTask is ReadTask)
            {
                List<byte> data = (executedTask as ReadTask).TaskResultValue;
                if (data != null)
                {
                    byte[] arrayData = data.ToArray();
                    // If deserializing throws, the exception is logged when logging is on and the
                    // task ends as Failed, the same outcome as an unsuccessful deserialize.
                    try
                    {
                        LegicSecuritySettings legicSecuritySettings;
                        if (LegicSecuritySettings.TryDeserialize(arrayData, out legicSecuritySettings) == DeserializeInfo.Successfully)
                        {
                            TaskResultValue = legicSecuritySettings;
                            return AnalyzeFeedback.Finished;
                        }
                        else
                        {
                            return AnalyzeFeedback.Failed;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Logger.IsOn)
                        {
                            Logger.LogCatch(System.Reflection.MethodBase.GetCurrentMethod(), ex);
                        }
                    }
                    return AnalyzeFeedback.Failed;
                }
                else
                {
                    // A read that returns no data fails the whole task.
                    return AnalyzeFeedback.Failed;
                }
            }
            return base.AnalyzeTaskData(executedTask);
        }
    }
}

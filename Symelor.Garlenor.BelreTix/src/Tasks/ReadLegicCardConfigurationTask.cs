/*
 * Loads the Legic card configuration stored on the selected transponder through a chain of tasks,
 * each handler queuing the next one. A segment search yields an index, and the segment info for
 * that index yields a stamp. A read by that stamp yields raw bytes, which are decompressed and
 * then deserialized into the result. A missing segment info, a null read, or a decompress or
 * deserialize exception restarts the batch.
 */
#region Using

using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.FileHandler;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Diagnostics;

using System;
using System.Collections.Generic;
using System.Reflection;

#endregion

namespace Symelor.Garlenor.BelreTix.Tasks {

    /// <summary>
    /// Task to read Legic-card-configuration.
    /// </summary>
    public class ReadLegicCardConfigurationTask : MultiTask<LegicCardConfiguration> {

        #region Constructors & Destructors

        /// <summary>
        /// Kept so each later step can reach SelectedTransponder.
        /// </summary>
        private Media _Media;
        /// <summary>
        /// Stamp from the segment info with one extra byte appended, used to address the read.
        /// </summary>
        private List<Byte> _StampData;

        public ReadLegicCardConfigurationTask(Media media) {
            _Media = media;
            AddTask(new SearchSegmentTask(media.SelectedTransponder));
        }

        #endregion

        protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask) {
            if (executedTask is SearchSegmentTask) {
                var segmentIndex = (executedTask as SearchSegmentTask).TaskResultValue;

                // A segmentIndex of 0 or less means no segment was found, so nothing more is queued.
                if (segmentIndex > 0) {
                    // Only a positive index reaches the segment info step.
                    AddTask(new GetSegmentInfoTask(_Media.SelectedTransponder, segmentIndex));
                }
            } else if (executedTask is GetSegmentInfoTask) {
                var segmentInfo = (executedTask as GetSegmentInfoTask).TaskResultValue;
                if (segmentInfo != null)
                {
                    // The value 240 is appended to the stamp taken from the segment info before
                    // that stamp is used to address the ReadTask.
                    _StampData = segmentInfo.StampData;
                    _StampData.Add((Byte)240);
                    AddTask(new ReadTask(_Media.SelectedTransponder, _StampData));
                }
                else
                {
                    return AnalyzeFeedback.RestartOnError;
                }
            } else if (executedTask is ReadTask) {
                var readTask = executedTask as ReadTask;
                var resultList = readTask.TaskResultValue;

                if (resultList != null) {
                    var result = resultList.ToArray();

                    try {
                        // Decompression runs before deserialization, and an exception from either
                        // one is caught below.
                        TaskResultValue = SymelorFileHandler.DeserializeLegicCardConfiguration(CardConfigurationLogic.Instance.DecompressConfigData(result));
                        return AnalyzeFeedback.Done;
                    }
                    catch (Exception ex)
                    {
                        // Logging depends on Logger.IsOn, but the restart happens either way.
                        if (Logger.IsOn)
                        {
                            Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                        }
                        return AnalyzeFeedback.RestartOnError;
                    }
                }

                // A null read result also restarts.
                return AnalyzeFeedback.RestartOnError;
            }

            // A search result of 0 or less also ends here, because that branch returns nothing of
            // its own.
            return base.AnalyzeTaskData(executedTask);
        }
    }
}

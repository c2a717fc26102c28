using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.DTO.MediaApplications.Data.Traceback;
using Symelor.Garlenor.LegicAdvant2000;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
  /// <summary>
  /// Task to read traceback data
  /// </summary>
  public class ReadTracebackTask : MultiTask<List<TracebackItem>>
  {
    #region Construction / destruction
    /// <summary>
    /// Task to to read traceback data, the next traceback item is read: FIFO
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    public ReadTracebackTask(Media media, LegicCardConfiguration legicCardConfiguration)
      : this(media, legicCardConfiguration, null)
    {
    }

    /// <summary>
    /// Task to read traceback data, the next traceback item is read: FIFO
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="stamp">This is the stamp for the "TracebackSegment" in the card configuration</param>
    public ReadTracebackTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp)
      : this(media, legicCardConfiguration, stamp, null, null)
    {
    }

    /// <summary>
    /// Task to read traceback data, the next traceback item is read: FIFO
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="stamp">This is the stamp for the "TracebackSegment" in the card configuration</param>
    public ReadTracebackTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
    {
      // Offset is passed on to the segment lookup, so the same stamp can resolve to a different
      // segment at another offset.
      var segment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<TracebackSegment>(legicCardConfiguration, stamp, offset);
      // Note that if a segment is not found, no task will be added and the final result will be null, this due to that the Analyze method will return OK without any result parameter set

      if (segment != null)
      {
        // A null security settings object is passed straight to the lookup; its result is
        // forwarded as is.
        ushort? userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, segment.StampData);

        // A null offset reads from 0; the uint offset is truncated to ushort, so values above
        // 65535 wrap.
        AddTask(new ReadTask(media.SelectedTransponder, segment.StampData, (segment as DataAndLegicAccessBaseSegmentType).CrcType, (segment as DataAndLegicAccessBaseSegmentType).CrcFlagsPrime, (segment as DataAndLegicAccessBaseSegmentType).CrcAdress, (ushort)(offset ?? 0), userKeyIndex));
      }
    }
    #endregion

    #region Properties
    #endregion

    #region Methods
    /// <summary>
    /// Analyze the result of the currently executed task
    /// </summary>
    /// <param name="executedTask">Task that was executed</param>
    /// <returns>Response if the analyze was successfull</returns>
    protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
    {
      switch (executedTask)
      {
        case ReadTask readTask:
        {
          // Layout: a 4-byte header (pattern type, slot count, item count, flags) followed by
          // 8-byte items; anything of 4 bytes or fewer fails.
          var readTaskResult = readTask.TaskResultValue;

          // Verify that a result was retrieved
          if (readTaskResult != null && readTaskResult.Count > 4)
          {
            // Try to deserialized the retrieved data
            List<TracebackItem> tracebackItems = null;
            // The pattern type byte is read but not used to choose the parse path; the flags byte
            // decides.
            var danaPatternType = readTaskResult[0];
            // For LIFO this bounds the item count: a count above this value fails the analysis.
            var tracebackSize = readTaskResult[1]; // size of each traceback item
            var tracebackItemCount = readTaskResult[2];
            var tracebackFlags = readTaskResult[3];
            var tracebackDatas = readTaskResult.GetRange(4, readTaskResult.Count - 4);

            // Flags value 1 selects FIFO, where every complete 8-byte block is parsed and the item
            // count byte is ignored; e.g. 20 data bytes give 2 items and 4 leftover bytes are
            // dropped.
            if (tracebackFlags == 1) // FIFO patttern
            {
              // Parse the FIFO pattern data according to traceback slot size
              if (tracebackDatas.Count >= 8)
              {
                // Always work from the end
                tracebackItems = new List<TracebackItem>();
                // The loop condition stops before an incomplete trailing block, so GetRange never
                // reads past the end.
                for (int i = 0; i <= tracebackDatas.Count - 8; i = i + 8)
                {
                  TracebackItem tracebackItem = new TracebackItem(tracebackDatas.GetRange(i, 8).ToArray());
                  // Inserting at index 0 reverses storage order, so the last stored block becomes
                  // the first item.
                  tracebackItems.Insert(0, tracebackItem);
                }
                TaskResultValue = tracebackItems;
                return AnalyzeFeedback.OK;
              }
            }
            else // LIFO
            {
              // Every flags value other than 1 is treated as LIFO: exactly tracebackItemCount
              // items are parsed, e.g. count 3 needs at least 24 data bytes.
              if (tracebackDatas.Count >= (tracebackItemCount * 8) && tracebackItemCount <= tracebackSize)
              {
                // Parse the LIFO pattern data according to traceback slot size
                // Always work from the end
                tracebackItems = new List<TracebackItem>();
                for (int i = 0; i < tracebackItemCount; i++)
                {
                  TracebackItem tracebackItem = new TracebackItem(tracebackDatas.GetRange(i * 8, 8).ToArray());
                  // Reversed as in FIFO, so the newest item comes first.
                  tracebackItems.Insert(0, tracebackItem);
                }
                TaskResultValue = tracebackItems;
                return AnalyzeFeedback.OK;
              }
            }
          }
          // Reached for too-short data, FIFO with fewer than 8 data bytes, or LIFO counts that
          // fail the checks.
          return AnalyzeFeedback.Failed;
        }
        default:
        {
          return base.AnalyzeTaskData(executedTask);
        }
      }
      
    }
    #endregion
  }
}

using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
  /// <summary>
  /// Task to retrieve custom data from media
  /// </summary>
  /// <remarks>Multi task implementation</remarks>
  public class ReadDataTask : MultiTask<List<byte>>
  {
    #region Construction / destruction
    /// <summary>
    /// Task to retrieve custom data from media
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="stamp">This is the stamp for the "DataSegment" in the card configuration</param>
    public ReadDataTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp)
      : this(media, legicCardConfiguration, stamp, null, null)
    {
    }

    /// <summary>
    /// Task to retrieve custom data from media
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="stamp">This is the stamp for the "DataSegment" in the card configuration</param>
    public ReadDataTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
    {
      // Unlike the other read tasks, a missing configuration entry does not skip the read.
      var segment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<DataSegment>(legicCardConfiguration, stamp, offset);
      if (segment == null)
      {
        // A bare segment carrying only the caller's stamp is used, so its CRC settings are the
        // DataSegment defaults.
        segment = new DataSegment {StampData = stamp };
      }
      // The segment is now never null

      ushort? userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, segment.StampData);

      // A null offset reads from 0; the null length argument is passed to ReadTask unchanged.
      AddTask(new ReadTask(media.SelectedTransponder, segment.StampData, (segment as DataAndLegicAccessBaseSegmentType).CrcType, (segment as DataAndLegicAccessBaseSegmentType).CrcFlagsPrime, (segment as DataAndLegicAccessBaseSegmentType).CrcAdress, (ushort)(offset ?? 0), null, userKeyIndex));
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
          var readTaskResult = readTask.TaskResultValue;

          // Verify that a result was retrieved
          if (readTaskResult != null)
          {
            // Raw bytes are returned without decoding; an empty list still counts as success.
            TaskResultValue = readTaskResult;

            return AnalyzeFeedback.OK;
          }
          else
          {
            return AnalyzeFeedback.Failed;
          }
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

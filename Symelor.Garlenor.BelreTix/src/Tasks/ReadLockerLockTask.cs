using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.DTO.MediaApplications.Data.LockerLock;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
  /// <summary>
  /// Task to read locker lock data
  /// </summary>
  public class ReadLockerLockTask : MultiTask<LockerLock>
  {
    #region Construction / destruction
    /// <summary>
    /// Task to read locker lock data
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    public ReadLockerLockTask(Media media, LegicCardConfiguration legicCardConfiguration)
      : this(media, legicCardConfiguration, null)
    {
    }

    /// <summary>
    /// Task to read locker lock data
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="stamp">This is the stamp for the "LockerLockSegment" in the card configuration</param>
    public ReadLockerLockTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp)
      : this(media, legicCardConfiguration, stamp, null, null)
    {
    }

    /// <summary>
    /// Task to read locker lock data
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="stamp">This is the stamp for the "LockerLockSegment" in the card configuration</param>
    public ReadLockerLockTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
    {
      // Note that the offset is only used for the lookup; the read below passes no offset.
      var segment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<LockerLockSegment>(legicCardConfiguration, stamp, offset);
      // Note that if a segment is not found, no task will be added and the final result will be null, this due to that the Analyze method will return OK without any result parameter set

      if (segment != null)
      {
        ushort? userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, segment.StampData);

        // This ReadTask overload takes no offset or length argument.
        AddTask(new ReadTask(media.SelectedTransponder, segment.StampData, (segment as DataAndLegicAccessBaseSegmentType).CrcType, (segment as DataAndLegicAccessBaseSegmentType).CrcFlagsPrime, (segment as DataAndLegicAccessBaseSegmentType).CrcAdress, userKeyIndex));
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
          var readTaskResult = readTask.TaskResultValue;

          // Verify that a result was retrieved
          if (readTaskResult != null)
          {
            // Try to deserialized the retrieved data
            LockerLock lockerLock = null;
            // The decoder gets only the raw bytes, with no segment or stamp context.
            if (LockerLock.TryDeserialize(readTaskResult.ToArray(), out lockerLock) != DeserializeInfo.Ok)
            {
              // A decode failure still returns OK with a null result; only a null read result
              // fails the task.
              lockerLock = null;
            }
            TaskResultValue = lockerLock;
            return AnalyzeFeedback.OK;
          }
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

using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.Identification;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
  /// <summary>
  /// Task to retrieve identification data from a media
  /// </summary>
  public class ReadIdentificationTask : MultiTask<Identification>
  {
    #region Fields
    /// <summary>
    /// Kept from construction so the configured stamp can be attached to the decoded result; null
    /// when no segment matched, and then no read is queued.
    /// </summary>
    private BaseSegmentType _FoundSegment;
    #endregion

    #region Construction / destruction
    /// <summary>
    /// Task to retrieve identification data from a media
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    public ReadIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration)
      : this(media, legicCardConfiguration, null)
    {
    }

    /// <summary>
    /// Task to retrieve identification data from a media
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="stamp">Stamp for the segment</param>
    public ReadIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp)
      : this(media, legicCardConfiguration, stamp, null, null)
    {
    }

    /// <summary>
    /// Task to retrieve identification data from a media
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="stamp">Stamp for the segment</param>
    /// <param name="legicSecuritySettingsWithoutKeys">LEGIC security settings from the current site object without keys, note that keys in this secruity settings must be set to NULL</param>
    public ReadIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
    {
      // Find segment to use and store the found segment, this so it can be refered to when analyzing the task result, this by using the stamp of the found segment
      _FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<IdentificationSegment>(legicCardConfiguration, stamp, offset);
      // Note that if a segment is not found, no task will be added and the final result will be null, this due to that the Analyze method will return OK without any result parameter set

      if (_FoundSegment != null)
      {
        // The user key index is looked up by the configured stamp, not by the caller's stamp
        // argument.
        ushort? userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);

        // A null offset reads from 0; the uint offset is truncated to ushort.
        AddTask(new ReadTask(media.SelectedTransponder, _FoundSegment.StampData, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcType, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcFlagsPrime, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcAdress, (ushort)(offset ?? 0), userKeyIndex));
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
            Identification identification = null;
            // A decode failure yields a null result but the task still reports OK.
            if (Identification.TryDeserialize(readTaskResult.ToArray(), out identification) != DeserializeInfo.Ok)
            {
              identification = null;
            }
            else
            {
              // Assign the stamp from segment ID to card ID
              if (identification != null && identification.CardId != null)
              {
                // The configured stamp is attached only when a card ID was decoded; otherwise
                // Stamp is left as the decoder set it.
                identification.Stamp = _FoundSegment.StampData; // assign the stamp value which is needed for future analysis purposes
              }
            }
            // Null here means the read succeeded but decoding did not.
            TaskResultValue = identification;

            // Only a null read result fails the task.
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

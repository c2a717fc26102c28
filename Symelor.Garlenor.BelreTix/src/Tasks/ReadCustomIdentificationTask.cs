using System;
using System.Collections.Generic;
using System.Linq;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.CustomIdentification;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.LegicAdvant2000;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
  /// <summary>
  /// Task to read custom identification data
  /// </summary>
  public class ReadCustomIdentificationTask : MultiTask<CustomIdentification>
  {
    #region Fields
    /// <summary>
    /// Kept from construction so the analysis can fall back to this segment's stamp; stays null
    /// when no matching segment is configured, and then no read task is ever queued.
    /// </summary>
    private BaseSegmentType _FoundSegment;

    #endregion

    #region Construction / destruction
    /// <summary>
    /// Task to read custom identification data
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    public ReadCustomIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration)
      : this(media, legicCardConfiguration, null)
    {
    }

    /// <summary>
    /// Task to read custom identification data
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="stamp">The stamp of the master segment</param>
    public ReadCustomIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp)
      : this(media, legicCardConfiguration, stamp, null)
    {
    }

    /// <summary>
    /// Task to read custom identification data
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="stamp">The stamp of the master segment</param>
    /// <param name="legicSecuritySettingsWithoutKeys">LEGIC security settings from the current site object without keys, note that keys in this secruity settings must be set to NULL</param>
    public ReadCustomIdentificationTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
    {
      // Find segment to use and store the found segment, this so it can be refered to when analyzing the task result, this by using the stamp of the found segment
      _FoundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<CustomIdentificationSegment>(legicCardConfiguration, stamp);
      // Note that if a segment is not found, no task will be added and the final result will be null, this due to that the Analyze method will return OK without any result parameter set

      if (_FoundSegment != null)
      {
        // The index is looked up by the found segment's stamp, so a null security settings object
        // or an unmatched stamp yields whatever the lookup returns for that case, passed on
        // unchanged.
        ushort? userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, _FoundSegment.StampData);

        // Standard is the default; only a Mifare custom identification segment switches to
        // transponder mapping with CRC32.
        var legicSegmentType = LegicSegmentType.Standard;
        // StampLengthPrime falls back to the full stamp length when the configured value is zero
        // or less, e.g. a 4-byte stamp with StampLengthPrime 0 searches with 4.
        StandardSegmentData standardSegmentData = new StandardSegmentData
        {
          SearchStringLength = _FoundSegment.StampData.Count, 
          StampLengthPrime = ((_FoundSegment as CustomIdentificationSegment).StampLengthPrime > 0) ? (_FoundSegment as CustomIdentificationSegment).StampLengthPrime : _FoundSegment.StampData.Count,
          SearchStringList = _FoundSegment.StampData
        };

        // The cast assumes the found segment is a CustomIdentificationSegment, which
        // FirstOrDefaultSegment<CustomIdentificationSegment> returns.
        if ((_FoundSegment as CustomIdentificationSegment).SegmentType == Common.Enumerations.SegmentType.Mifare)
        {
          legicSegmentType = LegicSegmentType.SegmentWithTransponderMappingAndCrc32;
        }

        // Reads from offset 0 for SegmentDataLength bytes; the casts require the segment to also
        // derive from DataAndLegicAccessBaseSegmentType and DataSegment.
        AddTask(new ReadTask(media.SelectedTransponder, legicSegmentType, standardSegmentData, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcType, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcFlagsPrime, (_FoundSegment as DataAndLegicAccessBaseSegmentType).CrcAdress, 0, (_FoundSegment as DataSegment).SegmentDataLength, userKeyIndex));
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
      // Only ReadTask results are decoded here; any other task type goes to the base analysis.
      switch (executedTask)
      {
        case ReadTask readTask:
        {
          // A null read result means the read itself failed and the whole task fails.
          var readTaskResult = readTask.TaskResultValue;

          // Verify that a result was retrieved
          if (readTaskResult != null)
          {
            // Try to deserialized the retrieved data
            CustomIdentification customIdentification = null;

            // Set the found segment in the task which found the segment, the found segment file number can be different from the file number in the segment configuration
            var readTaskSegmentInfo = (executedTask as ReadTask).SegmentInfo;
            // Check for valid segment info and stamps
            List<byte> foundSegmentStamp = ((readTaskSegmentInfo != null) && (readTaskSegmentInfo.StampData.Count > 0)) ? readTaskSegmentInfo.StampData : _FoundSegment.StampData;

            // The stamp actually found on the card is preferred for decoding; the configured stamp
            // is used only when the card reported no segment info or an empty stamp.
            if (CustomIdentification.TryDeserialize(readTaskResult.ToArray(), out customIdentification, _FoundSegment as CustomIdentificationSegment, foundSegmentStamp) != DeserializeInfo.Ok)
            {
              // A decode failure is not a task failure: the task still returns OK, with a null
              // result.
              customIdentification = null;
            }
            else
            {
              // Assign the stamp from segment ID to card ID
              if (customIdentification != null && customIdentification.CID != null)
              {
                // The configured stamp is stored here, not the stamp read from the card, even if
                // the two differ.
                customIdentification.CID.Stamp = _FoundSegment.StampData; // assign the stamp value which is needed for future analysis purposes
              }
            }
            // Null here means the segment was read but could not be decoded.
            TaskResultValue = customIdentification;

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

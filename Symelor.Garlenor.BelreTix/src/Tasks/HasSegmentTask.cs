using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.LegicAdvant2000;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;

namespace Symelor.Garlenor.BelreTix.Tasks
{
  /// <summary>
  /// Task to check if a media contains a specific segment
  /// </summary>
  public class HasSegmentTask<T> : MultiTask<bool> where T : BaseSegmentType, new()
  {
    #region Construction / destruction
    /// <summary>
    /// Task to check if a transponder contains a specific segment
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="segment">The segment to check</param>
    public HasSegmentTask(Media media, LegicCardConfiguration legicCardConfiguration, BaseSegmentType segment)
      : this(media, legicCardConfiguration, segment, 0)
    {
    }

    /// <summary>
    /// Construction for task to check if a transponder contains a specific segment
    /// </summary>
    /// <param name="media">LEGIC media</param>
    /// <param name="legicCardConfiguration">The LEGIC card configuration</param>
    /// <param name="segment">The segment to check</param>
    /// <param name="offset">Distance in bytes to the first stamp byte</param>
    public HasSegmentTask(Media media, LegicCardConfiguration legicCardConfiguration, BaseSegmentType segment, uint? offset)
    {
      // Chosen by three paths: a SubDividedSegment searches its parts at the given offset, any
      // other segment searches by its stamp, and null searches by type T alone.
      BaseSegmentType segmentToSearch = null;
      // Find the segment by using only its class type if the parameter segment is NULL
      if (segment != null && segment is SubDividedSegment)
      {
        // Find segment in subdivided part of the card configuration
        segmentToSearch = CardConfigurationLogic.Instance.FirstOrDefaultSegmentPartInSubDividedSegment<T>(legicCardConfiguration, segment.StampData, offset);
      }
      else if (segment != null)
      {
        // The offset is ignored on this path; only the subdivided lookup uses it.
        segmentToSearch = CardConfigurationLogic.Instance.FirstOrDefaultSegment<T>(legicCardConfiguration, segment.StampData);
      }
      else
      {
        // With no segment given, the first configured segment of type T is used.
        segmentToSearch = CardConfigurationLogic.Instance.FirstOrDefaultSegment<T>(legicCardConfiguration);
      }

      // Note that if a segment is not found, no task will be added and the final result will be false

      if (segmentToSearch != null)
      {
        // Mifare custom identification and LEGIC access segments are searched with transponder
        // mapping and CRC32, using a fixed StampLengthPrime of 5 whatever the stamp length.
        if (((segmentToSearch is CustomIdentificationSegment) && (segmentToSearch as CustomIdentificationSegment).SegmentType == Common.Enumerations.SegmentType.Mifare) || (segmentToSearch is LegicAccessSegment))
        {
          // Only the first occurrence is requested.
          AddTask(new SearchSegmentTask(media.SelectedTransponder, 1, LegicSegmentType.SegmentWithTransponderMappingAndCrc32, new StandardSegmentData { SearchStringLength = segmentToSearch.StampData.Count, StampLengthPrime = 5, SearchStringList = segmentToSearch.StampData }));
        }
        else
        {
          // All other segment types use a plain stamp search.
          AddTask(new SearchSegmentTask(media.SelectedTransponder, segmentToSearch.StampData));
        }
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
      // Only search results set the flag; if no search task was queued the result stays false.
      switch (executedTask)
      {
        case SearchSegmentTask segmentTask:
        {
          // Any value above zero counts as found; zero or negative means not found.
          int taskResult = (executedTask as SearchSegmentTask).TaskResultValue;

          // Check for result, the result can be zero, which means that no segment was found
          TaskResultValue = taskResult > 0;

          // A search that finds nothing is still OK; the answer is carried in the boolean result.
          return AnalyzeFeedback.OK;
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

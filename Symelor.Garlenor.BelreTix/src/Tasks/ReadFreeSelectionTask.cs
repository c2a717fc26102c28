/*
 * Looks up the first free-selection segment in the card configuration that matches the optional
 * stamp and offset, and queues one read of it on the media's selected transponder. When that read
 * completes, AnalyzeTaskData turns the returned bytes into a FreeSelection and sets it as the task
 * result. Any other executed task goes to the base analysis.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Data.FreeSelection;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;

namespace Symelor.Garlenor.BelreTix.Tasks
{
	/// <summary>
	/// Reads the free-selection segment and returns it deserialized, or null if it cannot be
	/// parsed.
	/// </summary>
	public class ReadFreeSelectionTask : MultiTask<FreeSelection>
	{
		public ReadFreeSelectionTask(Media media, LegicCardConfiguration legicCardConfiguration) : this(media, legicCardConfiguration, null)
		{
		}

		/// <summary>
		/// Passes null for the offset and the security settings.
		/// </summary>
		public ReadFreeSelectionTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp) : this(media, legicCardConfiguration, stamp, null, null) { }

		public ReadFreeSelectionTask(Media media, LegicCardConfiguration legicCardConfiguration, List<byte> stamp, uint? offset, LegicSecuritySettings legicSecuritySettingsWithoutKeys)
		{
			BaseSegmentType foundSegment = CardConfigurationLogic.Instance.FirstOrDefaultSegment<FreeSelectionSegment>(legicCardConfiguration, stamp, offset);
			// Without a matching segment no read is queued.
			if (foundSegment != null)
			{
				// The user key index is looked up by the found segment's own stamp and may be
				// null.
				ushort? userKeyIndex = CardConfigurationLogic.Instance.GetUserKeyIndex(legicSecuritySettingsWithoutKeys, foundSegment.StampData);
				// The segment is cast to DataAndLegicAccessBaseSegmentType to get the CRC type,
				// prime flags and CRC address that the read needs.
				this.AddTask(new LegicAdvant2000.Tasks.ReadTask(media.SelectedTransponder, foundSegment.StampData, ((DataAndLegicAccessBaseSegmentType)foundSegment).CrcType, ((DataAndLegicAccessBaseSegmentType)foundSegment).CrcFlagsPrime, ((DataAndLegicAccessBaseSegmentType)foundSegment).CrcAdress, userKeyIndex));
			}
		}

		protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
		{
			if (executedTask is LegicAdvant2000.Tasks.ReadTask)
			{
				List<byte> data = (executedTask as LegicAdvant2000.Tasks.ReadTask).TaskResultValue;
				if (data != null)
				{
					FreeSelection legicFreeSelect = null;
					// Any deserialize result other than Ok or NotSupportedVersion clears the
					// parsed value.
					switch (FreeSelection.TryDeserialize(data.ToArray(), out legicFreeSelect))
					{
						case DeserializeInfo.Ok:
							break;
						// An unsupported version still keeps whatever TryDeserialize produced
						// instead of discarding it.
						case DeserializeInfo.NotSupportedVersion:
							break;
						default:
							legicFreeSelect = null;
							break;
					}

					// Finishes even when the parsed value is null; only a failed read stops the
					// task.
					this.TaskResultValue = legicFreeSelect;
					return AnalyzeFeedback.TaskFinish;
				}
				// A null byte list from the read ends the task without setting TaskResultValue.
				return AnalyzeFeedback.TaskExecutionStop;
			}

			return base.AnalyzeTaskData(executedTask);
		}
	}
}

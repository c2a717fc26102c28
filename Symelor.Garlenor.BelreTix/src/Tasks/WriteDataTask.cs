/*
 * Writes raw bytes into the segment that has a given stamp. The constructor queues a
 * SearchSegmentTask, and a WriteTask at the requested offset is queued only when the search
 * reports an offset above zero. A zero or negative search result stops the task without a result.
 * A failed batch or a non-Ok write state also stops it, storing the write state as the result.
 */
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Data.LegicSecuritySettings;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.BelreTix.Tasks
{

	public class WriteDataTask : MultiTask<Enum>
	{
		private Media _Media;
		private List<byte> _StampData = new List<byte>();
		private List<byte> _Data = new List<byte>();
		private uint? _Offset;

		public WriteDataTask(Media media, List<byte> data, List<byte> stampData, uint? offset)
		{
			_Media = media;
			_StampData = stampData;
			_Data = data;
			_Offset = offset;

			AddTask(new SearchSegmentTask(media.SelectedTransponder, stampData));
		}

		protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
		{
			if (executedTask is SearchSegmentTask)
			{
				int foundSegmentOffset = (executedTask as SearchSegmentTask).TaskResultValue;
				if (foundSegmentOffset > 0)
				{
					// The requested offset, or 0 when null, is cast to ushort, so values above
					// 65535 wrap around.
					AddTask(new WriteTask(_Media.SelectedTransponder, _StampData, _Data, (ushort)_Offset.GetValueOrDefault()));
				}
				else
				{
					return AnalyzeFeedback.TaskExecutionStop;
				}
			}

			if (executedTask is WriteTask)
			{
				WriteState result = (executedTask as WriteTask).TaskResultValue;
				if (executedTask.BatchResult != Symelor.Shared.Common.Processing.ProcessResult.OK || result != WriteState.Ok)
				{
					TaskResultValue = (Enum)result;
					return AnalyzeFeedback.TaskExecutionStop;
				}
				return AnalyzeFeedback.TaskFinish;
			}
			return base.AnalyzeTaskData(executedTask);
		}
	}
}

/*
 * Stores a card configuration on the transponder as a new unencrypted data segment. The
 * configuration is serialized, compressed and put into a 1600-byte segment whose stamp is the
 * given stamp with 0xF0 appended. One AddSegmentTask then writes that segment. On
 * AddSegmentState.Ok the result is true and the task finishes; any other state sets false and
 * stops execution.
 */
using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.FileHandler;
using Symelor.Garlenor.MediaApplications.Logic;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using LegicAdvant2000 = Symelor.Garlenor.LegicAdvant2000;

namespace Symelor.Garlenor.BelreTix.Tasks
{
	public class WriteLegicCardConfigurationTask : MultiTask<bool>
	{
		public Transponder Transponder { get; set; }
		public LegicCardConfiguration LegicCardConfiguration { get; set; }

		public List<byte> Stamp { get; set; }

		/// <summary>
		/// This overload passes a null configuration, which is then handed to the serializer as it
		/// is.
		/// </summary>
		public WriteLegicCardConfigurationTask(Transponder transponder, List<byte> stamp) : this(transponder, null, stamp)
		{
		}

		public WriteLegicCardConfigurationTask(Transponder transponder, LegicCardConfiguration configuration, List<byte> stamp)
		{
			this.Transponder = transponder;
			this.LegicCardConfiguration = configuration;
			this.Stamp = stamp;

			DataSegment configSegment = new DataSegment();
			byte[] compressedConfig = SymelorFileHandler.Serialize(LegicCardConfiguration);
			compressedConfig = CardConfigurationLogic.Instance.GetCompressedConfiguration(compressedConfig);
			configSegment.Data = new List<byte>(compressedConfig);
			configSegment.SegmentDataLength = 1600;
			configSegment.SegmentEncryption = SegmentEncryption.Disable;
			// Copying Stamp into a new list keeps the appended byte out of the caller's list. A
			// null stamp makes this constructor throw.
			configSegment.StampData = new List<byte>(Stamp);
			configSegment.StampData.Add(0xF0);

			AddTask(new AddSegmentTask(this.Transponder, configSegment, false));
		}

		protected override AnalyzeFeedback AnalyzeTaskData(ITask executedTask)
		{
			if (executedTask is AddSegmentTask)
			{
				if ((executedTask as AddSegmentTask).TaskResultValue == AddSegmentState.Ok)
				{
					TaskResultValue = true;
					return AnalyzeFeedback.TaskFinish;
				}
				else
				{
					TaskResultValue = false;
					return AnalyzeFeedback.TaskExecutionStop;
				}
			}

			return base.AnalyzeTaskData(executedTask);
		}
	}
}

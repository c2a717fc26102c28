/*
 * Builds the single-byte request 0xC3 and turns its three-byte reply into a MasterRecordNumber.
 * The reply carries the code byte, a state byte cast to AddMasterDataState and a record number,
 * and the record number also sets the storage location. Status frames go to the base class first.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// AddMasterData command.
	/// </summary>	
	public sealed class AddMasterDataCommand : LegicAdvant2000Command<MasterRecordNumber>
	{
		public AddMasterDataCommand()
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xC3);
			AddFrame(frame);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return frame.FrameData.Count == 3 && frame.FrameData[0] == 0xC3;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = new MasterRecordNumber();
				Result.AddMasterDataState = (AddMasterDataState)receivedFrame.FrameData[1];
				Result.Number = receivedFrame.FrameData[2];

				// Numbers 0 to 20 map to temporary storage and 21 to 30 to permanent storage.
				// Above 30, StorageLocation keeps its default. For example, a record number of 25
				// gives PermanentStorage.
				if (Result.Number <= 20)
					Result.StorageLocation = StorageLocation.TemporaryStorage;
				else if (Result.Number <= 30)
					Result.StorageLocation = StorageLocation.PermanentStorage;

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}

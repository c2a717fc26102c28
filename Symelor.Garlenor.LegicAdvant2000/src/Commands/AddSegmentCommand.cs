/*
 * Serializes a segment description into a 0xC5 request and reads the three-byte reply into an
 * AddSegmentAnswer. The public constructors work out the length byte, cap the data of a
 * DataSegment at 100 bytes and map the concrete segment class to a LegicSegmentType. Every
 * constructor ends in InitializeCommand, which lays out the frame. The reply holds the code byte,
 * a state byte and the segment number.
 */
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// AddSegment command.
	/// </summary>	
	public sealed class AddSegmentCommand : LegicAdvant2000Command<AddSegmentAnswer>
	{
		/// <summary>
		/// Sends segment number 0.
		/// </summary>
		public AddSegmentCommand(BaseSegmentType segment) :
			this(0, segment)
		{
		}

		public AddSegmentCommand(int segmentNumber, BaseSegmentType segment)
		{
			List<byte> data = segment.Serialize();
			// The length byte comes from the full serialization unless the 100-byte cap below
			// shortens it.
			int dataLength = data.Count;

			//make sure to not send more than 100 data-bytes
			if (segment is DataSegment && (segment as DataSegment).Data.Count > 100)
			{
				// Takes the excess data bytes off the serialized count, so the bytes outside the
				// data part still count. Example: 120 data bytes that serialize to 130 bytes give
				// 130 - (120 - 100) = 110, and the data is serialized again limited to 100.
				dataLength = data.Count - ((segment as DataSegment).Data.Count - 100);
				data = (segment as DataSegment).Serialize(100);
			}

			// Stays 0xFF when the segment is none of the classes tested below. The tests run in
			// order, so an object that matches several of them takes the first.
			LegicSegmentType segmentType = (LegicSegmentType)0xFF;

			if (segment is GamSegment)
				segmentType = LegicSegmentType.GamSegment;
			else if (segment is SamSegment)
				segmentType = LegicSegmentType.SamSegment;
			else if (segment is IamSegment)
				segmentType = LegicSegmentType.IamSegment;
			else if (segment is XamSegment)
				segmentType = LegicSegmentType.XamSegment;
			else if (segment is DataSegment)
				segmentType = LegicSegmentType.DataSegment;
			else if (segment is LegicAccessSegment)
				segmentType = LegicSegmentType.LegicAccessSegment;

			// The byte casts keep only the low eight bits, so a segment number or length above 255
			// wraps.
			InitializeCommand((byte)segmentNumber, (byte)segmentType, (byte)dataLength, data.ToArray());
		}

		private AddSegmentCommand(int segmentNumber, LegicSegmentType segmentType, int dataLength, List<byte> data) :
			this((byte)segmentNumber, (byte)segmentType, (byte)dataLength, data.ToArray())
		{
		}

		private AddSegmentCommand(byte segmentNumber, byte segmentType, byte dataLength, byte[] data)
		{
			InitializeCommand(segmentNumber, segmentType, dataLength, data);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return frame.FrameData.Count == 3 && frame.FrameData[0] == 0xC5;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = new AddSegmentAnswer();
				Result.AddSegmentState = (AddSegmentState)receivedFrame.FrameData[1];
				Result.SegmentNumber = receivedFrame.FrameData[2];

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}

		/// <summary>
		/// Frame layout: code 0xC5, segment number, segment type, length byte, then the data bytes
		/// in order.
		/// </summary>
		private void InitializeCommand(byte segmentNumber, byte segmentType, byte dataLength, byte[] data)
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xC5);
			frame.FrameData.Add(segmentNumber);
			frame.FrameData.Add(segmentType);
			frame.FrameData.Add(dataLength);

			foreach (var currentData in data)
				frame.FrameData.Add(currentData);

			AddFrame(frame);
		}
	}
}

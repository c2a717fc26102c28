/*
 * Builds a two-byte request that selects a user key and reads the device's one-byte answer back as
 * a SelectUserKeyState. The constructor queues the frame. AnalyzeFrame ends the command as
 * finished when a Status is set, ends it as successful when a reply echoing the command byte
 * arrives, and otherwise waits for the next frame.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;
using System;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
    [Obsolete("Support for Legic prime firmware 1.4 and below will be removed")]
    /// <summary>
    /// Support for Legic prime only (until firmware 1.4)
    /// </summary>
    public sealed class SelectUserKeyCommand : LegicAdvant2000Command<SelectUserKeyState>
	{
		/// <summary>
		/// The cast keeps only the low byte, so key id 0x0102 is sent as 0x02.
		/// </summary>
		public SelectUserKeyCommand(ushort keyId) : this((byte)keyId) { }

		public SelectUserKeyCommand(byte keyId) : base()
		{
			IFrame frame = new Frame();

			frame.FrameData.Add((byte)CommunicationByte.SMDT_Byte_SELECT_USER_KEY);
			frame.FrameData.Add(keyId);

			this.AddFrame(frame);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return (frame.FrameData.Count >= 1 && frame.FrameData[0] == (byte)CommunicationByte.SMDT_Byte_SELECT_USER_KEY);
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (this.Status != null)
			{
				return AnalyzeFeedback.TaskFinished;
			}
			else if (IsFrameForThisCommand(receivedFrame))
			{
				// The state is the byte right after the echoed command byte.
				this.Result = (SelectUserKeyState)receivedFrame.FrameData[1];
				return AnalyzeFeedback.TaskSuccessful;
			}
			else
			{
				return AnalyzeFeedback.AnalyzeNextFrame;
			}
		}
	}
}

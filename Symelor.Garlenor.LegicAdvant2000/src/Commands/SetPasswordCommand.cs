/*
 * Sends a 0x01 request followed by the password bytes and reads the reply's state byte as a
 * PasswordState. The string overload converts the text with ToHexByteArray and the List overload
 * copies to an array. Both end in the array constructor.
 */
using System.Collections.Generic;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// Set password command.
	/// </summary>	
	public sealed class SetPasswordCommand : LegicAdvant2000Command<PasswordState>
	{
		public SetPasswordCommand(string password) :
			this(password.ToHexByteArray())
		{
		}

		public SetPasswordCommand(List<byte> password) :
			this(password.ToArray())
		{
		}

		public SetPasswordCommand(byte[] password)
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0x01);
			frame.FrameData.AddRange(password);
			AddFrame(frame);
		}

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			return frame.FrameData.Count > 1 && frame.FrameData[0] == 0x01;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			// When the base class has stored a status frame in Status, the command ends with
			// RuningCommandNoFurtherFrameNeededAnymore before any check for the 0x01 reply.
			// Nothing in this class clears Status, so later frames take the same path.
			if (Status != null)
				return AnalyzeFeedback.RuningCommandNoFurtherFrameNeededAnymore;

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = (PasswordState)receivedFrame.FrameData[1];

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}

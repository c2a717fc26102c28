/*
 * Builds a 0xD1 request from a host number, the random number returned by AuthA, an algorithm byte
 * and padding, and reads the reply into an AuthBAnswer. ToByteArrayBigEndian turns both numbers
 * into bytes, which are copied in order after the code byte. The reply's state byte is always
 * read. The two numbers come from bytes 2 to 9 and 10 to 17, and only when the reply holds at
 * least eighteen bytes.
 */
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Framing;

namespace Symelor.Garlenor.LegicAdvant2000.Commands
{
	/// <summary>
	/// AuthB command.
	/// </summary>	
	public sealed class AuthBCommand : LegicAdvant2000Command<AuthBAnswer>
	{
		/// <summary>
		/// Appends seven zero bytes as padding, since a new byte array starts zeroed.
		/// </summary>
		public AuthBCommand(uint generatedHostNumber, uint receivedAuthARandomNumber, Algo algo) :
			this(generatedHostNumber.ToByteArrayBigEndian(), receivedAuthARandomNumber.ToByteArrayBigEndian(), (byte)algo, new byte[7])
		{
		}

		/// <summary>
		/// Sends the given padding bytes unchanged; an empty array adds none.
		/// </summary>
		public AuthBCommand(uint generatedHostNumber, uint receivedAuthARandomNumber, Algo algo, byte[] padding) :
			this(generatedHostNumber.ToByteArrayBigEndian(), receivedAuthARandomNumber.ToByteArrayBigEndian(), (byte)algo, padding)
		{
		}

		/// <summary>
		/// Frame layout: 0xD1, the host number bytes, the AuthA random number bytes, the algorithm
		/// byte, then the padding bytes.
		/// </summary>
		private AuthBCommand(byte[] generatedHostNumber, byte[] receivedAuthARandomNumber, byte algo, byte[] padding)
		{
			IFrame frame = new Frame();
			frame.FrameData.Add(0xD1);

			foreach (var currentGeneratedHostNumber in generatedHostNumber)
				frame.FrameData.Add(currentGeneratedHostNumber);

			foreach (var currentLegicRandomNumber in receivedAuthARandomNumber)
				frame.FrameData.Add(currentLegicRandomNumber);

			frame.FrameData.Add(algo);

			foreach (var currentPaddingByte in padding)
				frame.FrameData.Add(currentPaddingByte);

			AddFrame(frame);
		}		

		protected override bool IsFrameForThisCommand(IFrame frame)
		{
			// Only four bytes are guaranteed; the numbers below are read only when eighteen
			// bytes are present.
			return frame.FrameData.Count > 3 && frame.FrameData[0] == 0xD1;
		}

		protected override AnalyzeFeedback AnalyzeFrame(IFrame receivedFrame)
		{
			base.AnalyzeFrame(receivedFrame);

			if (IsFrameForThisCommand(receivedFrame))
			{
				Result = new AuthBAnswer();
				Result.AuthState = (AuthState)receivedFrame.FrameData[1];
				// A shorter reply fills only AuthState and still counts as analyzed.
				if (receivedFrame.FrameData.Count >= 18)
				{
					Result.RandomLegicNumber = receivedFrame.FrameData.GetRange(2, 8).ToArray().ToUInt32BigEndian();
					Result.RandomHostNumber = receivedFrame.FrameData.GetRange(10, 8).ToArray().ToUInt32BigEndian();
				}

				return AnalyzeFeedback.FrameAnalyzed;
			}

			return AnalyzeFeedback.FrameNotRecognized;
		}
	}
}

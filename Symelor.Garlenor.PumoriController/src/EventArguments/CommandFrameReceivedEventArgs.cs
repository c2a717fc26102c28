/*
 * Event data for a received command frame: one constructor takes a frame and marks the result
 * successful, the other takes an error code.
 */
using System;
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	[Serializable]
	internal class CommandFrameReceivedEventArgs : EventArgs
	{
		internal Frame ReceivedFrame { get; private set; }
		internal CommunicationResult Result { get; private set; }

		internal CommandFrameReceivedEventArgs(Frame receivedFrame)
		{
			ReceivedFrame = receivedFrame;
			Result = CommunicationResult.Successful;
		}

		internal CommandFrameReceivedEventArgs(CommunicationResult error)
		{
			// With an error the frame stays null, so read Result before ReceivedFrame.
			ReceivedFrame = null;
			Result = error;
		}
	}
}

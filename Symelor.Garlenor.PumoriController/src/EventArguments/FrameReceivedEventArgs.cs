using System;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	/// <summary>
	/// Stellt die Ereignisdaten zur Verfügung, falls ein Datentelegramm empfangen wurde.
	/// </summary>
	[Serializable]
	public class FrameReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// Das empfangene Datentelegramm
		/// </summary>
		public Byte[] ReceivedFrame {get; private set; }

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="receivedFrame">Das empfangene Datentelegramm</param>
		public FrameReceivedEventArgs(Byte[] receivedFrame)
		{
			// Holds a complete frame including both 0x7E delimiters.
			ReceivedFrame = receivedFrame;
		}
	}
}

/*
 * Event data for one raw frame, with a flag telling whether it was received and the local time
 * this object was created.
 */
using System;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	[Serializable]
	internal class FrameCommunicatedEventArgs : EventArgs
	{
		internal byte[] Frame { get; private set; }

		internal bool IsReceivingFrame { get; private set; }

		internal DateTime DateTime { get; private set; }

		internal FrameCommunicatedEventArgs(byte[] frame, bool received)
		{
			DateTime = DateTime.Now;
			Frame = frame;
			IsReceivingFrame = received;
		}
	}
}

using Symelor.Garlenor.PumoriController.Communication;
using System;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Services.UserInterface.Commands
{
	/// <summary>
	/// Implementation of command LockUserInterface
	/// </summary>
	[Serializable]
	internal class LockUserInterfaceCommand : Command
	{
		#region Properties

		/// <summary>
		/// Service
		/// </summary>
		protected override Service Service => UserInterfaceService.Instance;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="lockUserInterface">True: Lock the UUI / False: Unlock the UUI</param>
		internal LockUserInterfaceCommand (bool lockUserInterface)
		{
			// Second byte 1 locks, 0 unlocks; byte 0 is the command code.
			if (lockUserInterface)
			{
				AddFrame (new byte[] { 0, 1 });
			}
			else
			{
				AddFrame (new byte[] { 0, 0 });
			}
			TotalSteps = 1;
		}

		#endregion

		#region Base overrides

		/// <summary>
		/// A valid frame which belongs to this command has been received
		/// </summary>
		/// <param name="receivedFrame">Received frame which has been validated successfully</param>
		protected override void ValidFrameReceived (Frame receivedFrame)
		{
			// Only answer code 1 is handled; anything else is ignored and the command keeps
			// waiting.
			if (receivedFrame.Payload.Length > 0 && receivedFrame.Payload[0] == 1)
			{
				if (receivedFrame.Payload.Length >= 2)
				{
					CommandExecuted ((SystemResetResult)receivedFrame.Payload[1]);
				}
				else
				{
					CommandExecuted (CommandResult.InvalidConfirmationStructure);
				}
			}
		}

		#endregion
	} // LockUserInterfaceCommand
}

/*
 * Queues a single parameter write that sets or clears the PIN.
 */
using System;
using Symelor.Garlenor.PumoriController.Services;
using Symelor.Garlenor.PumoriController.Services.Parameter;
using Symelor.Garlenor.PumoriController.Services.Parameter.Commands;
using Symelor.Garlenor.PumoriController.Services.RemoteActuator;
using Symelor.Garlenor.PumoriController.ResultCodes;

namespace Symelor.Garlenor.PumoriController.Tasks.Security
{
	public class SetPinTask : Task
	{
		public SetPinTask(string pin)
		{
			// Null or empty clears the PIN by writing string.Empty, and a four-character value is
			// written as given. Any other length throws, so "12345" is rejected before any command
			// is queued.
			if (string.IsNullOrEmpty(pin))
				AddCommand(new SetParameterCommand(ParameterId.Pin, string.Empty));
			else if (pin.Length == 4)
				AddCommand(new SetParameterCommand(ParameterId.Pin, pin));
			else
				throw new ArgumentOutOfRangeException("pin", "The PIN must be a number consisting of 4 digits or null.");

			TotalSteps = 1;
		}
	}
}

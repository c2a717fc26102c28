/*
 * Event data that carries an actuator connection state, fixed at construction since its setter is
 * private.
 */
using System;

namespace Symelor.Garlenor.PumoriController.EventArguments
{
	public class ActuatorConnectionChangedEventArgs : EventArgs
	{
		public ActuatorConnectionState ConnectionState { get; private set; }

		internal ActuatorConnectionChangedEventArgs(ActuatorConnectionState connectionState)
		{
			ConnectionState = connectionState;
		}
	}
}

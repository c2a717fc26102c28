using System;
using Symelor.Garlenor.PumoriController.EventArguments;

namespace Symelor.Garlenor.PumoriController.Services.Parameter
{
    /// <summary>
    /// Singleton service for SAPI 43 that tracks the actuator connection and raises an event only
    /// when the state changes.
    /// </summary>
    class RemoteActuatorService : Service
    {
        internal const byte SAPI = 43;

        internal event EventHandler<ActuatorConnectionChangedEventArgs> ActuatorConnectionChanged;

        static RemoteActuatorService _Instance;

        ActuatorConnectionState LastActuatorConnectionState { get; set; }

        internal static RemoteActuatorService Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new RemoteActuatorService();
                    ServiceManager.Instance.AddService(_Instance, SAPI);
                }
                return _Instance;
            }
        }

        internal override byte Sapi => SAPI;

        private RemoteActuatorService()
        {
            // The initial state is Disconnected, so the first Disconnected notification raises no
            // event.
            LastActuatorConnectionState = ActuatorConnectionState.Disconnected;
        }

        internal void FireDisconnectedEvent(ActuatorConnectionState connectionState)
        {
            // Repeated reports of the same state are suppressed so that subscribers only see
            // transitions.
            if (LastActuatorConnectionState == connectionState)
            {
                return;
            }

            LastActuatorConnectionState = connectionState;

            if (ActuatorConnectionChanged != null)
            {
                ActuatorConnectionChanged(this, new ActuatorConnectionChangedEventArgs(connectionState));
            }
        }

        internal override void OnCommandFrameReceived(object sender, CommandFrameReceivedEventArgs args)
        {
            // Payload[0] is read without a length check, so an empty payload here throws.
            if (args.ReceivedFrame != null && args.ReceivedFrame.Payload[0] == 0x04)
            {
                this.FireDisconnectedEvent(ActuatorConnectionState.Disconnected);
            }
            else
            {
                base.OnCommandFrameReceived(sender, args);
            }
        }
    }
}

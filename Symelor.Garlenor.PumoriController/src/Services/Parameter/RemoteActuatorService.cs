/*
 * A singleton for the remote actuator service, registered with the ServiceManager under SAPI 43,
 * that also tracks the actuator's connection state. It defines the request and answer opcodes. It
 * raises ActuatorConnectionChanged when FireDisconnectedEvent is given a state different from the
 * last one. OnCommandFrameReceived treats a payload starting with 0x04 as a disconnect indication
 * and passes every other frame to the base service handling.
 */
using System;
using Symelor.Garlenor.PumoriController.EventArguments;

namespace Symelor.Garlenor.PumoriController.Services.Parameter
{
    class RemoteActuatorService : Service
    {
        internal const byte SAPI = 43;

        /// <summary>
        /// Request opcodes (0x10 SetActuatorClock is written by its command).
        /// </summary>
        internal static class Command
        {
            internal const byte ConnectActuatorId = 0x00;
            internal const byte DisconnectActuatorId = 0x02;
            internal const byte GetActuatorInfo = 0x06;
            internal const byte ExportActuatorData = 0x08;
            internal const byte ImportActuatorData = 0x0B;
            internal const byte ImportTraceBackData = 0x0E;
            internal const byte GetZigBeeInfo = 0x13;
            internal const byte ZigBeeJoin = 0x15;
            internal const byte ZigBeeLeave = 0x17;
        }

        /// <summary>
        /// Answer opcodes. 0x04 is the unsolicited "actuator disconnected" indication.
        /// </summary>
        internal static class Answer
        {
            internal const byte ConnectActuatorIdResponse = 0x01;
            internal const byte DisconnectActuatorIdResponse = 0x03;
            internal const byte GetActuatorInfoResponse = 0x07;
            internal const byte ExportActuatorDataProgress = 0x09;
            internal const byte ExportActuatorDataResponse = 0x0A;
            internal const byte ImportActuatorDataProgress = 0x0C;
            internal const byte ImportActuatorDataResponse = 0x0D;
            internal const byte ImportTraceBackDataProgress = 0x0F;
            internal const byte ImportTraceBackDataResponse = 0x12;
            internal const byte GetZigBeeInfoResponse = 0x14;
            internal const byte ZigBeeJoinResponse = 0x16;
            internal const byte ZigBeeLeaveResponse = 0x18;
        }

        internal event EventHandler<ActuatorConnectionChangedEventArgs> ActuatorConnectionChanged;

        static RemoteActuatorService _Instance;

        /// <summary>
        /// Starts as Disconnected, so a disconnect indication that arrives before any other state
        /// raises no event.
        /// </summary>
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
            LastActuatorConnectionState = ActuatorConnectionState.Disconnected;
        }

        /// <summary>
        /// Reports whatever state it is given, and drops repeats of the current state so listeners
        /// see only changes.
        /// </summary>
        internal void FireDisconnectedEvent(ActuatorConnectionState connectionState)
        {
            if (LastActuatorConnectionState == connectionState)
            {
                return;
            }

            // The new state is stored before the event is raised, so a handler that calls back in
            // with the same state is ignored.
            LastActuatorConnectionState = connectionState;

            if (ActuatorConnectionChanged != null)
            {
                ActuatorConnectionChanged(this, new ActuatorConnectionChangedEventArgs(connectionState));
            }
        }

        internal override void OnCommandFrameReceived(object sender, CommandFrameReceivedEventArgs args)
        {
            // Index 0 is read only once the frame is known to be non-null; a null frame, or one
            // with another first byte, goes to the base handler.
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

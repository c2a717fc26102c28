using Symelor.Garlenor.PumoriController.EventArguments;
using System;

namespace Symelor.Garlenor.PumoriController.Services.Security
{
    /// <summary>
    /// Represents a service for setting and getting security information to or from the pump.
    /// </summary>
    class SecurityService : Service
    {
        internal const byte SAPI = 40;

        /// <summary>
        /// Occurs when a pin status request is completed (either sucessfull or not).
        /// </summary>
        internal event EventHandler<PinStatusEventArgs> PinStateChanged;

        static SecurityService _Instance;

        /// <summary>
        /// Gets an instance of this class as an singleton.
        /// </summary>
        internal static SecurityService Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SecurityService();
                    ServiceManager.Instance.AddService(_Instance, SAPI);
                }
                return _Instance;
            }
        }

        internal override byte Sapi => SAPI;

        SecurityService()
        {
        }

        /// <summary>
        /// Handles the response of the check pin and lock pin request.
        /// </summary>
        /// <param name="sender">The object which has called that method.</param>
        /// <param name="args">Command frame received event arguments.</param>
        internal override void OnCommandFrameReceived(object sender, CommandFrameReceivedEventArgs args)
        {
            // Frames with opcode 0x02 are PIN status notifications and are handled here rather
            // than by any pending command. Every other frame goes to the base handler.
            if (args.ReceivedFrame != null && args.ReceivedFrame.Payload.Length > 0 &&
                args.ReceivedFrame.Payload[0] == 0x02)
            {
                // With no subscriber, or a payload shorter than two bytes, the notification is
                // dropped silently.
                if (PinStateChanged != null && args.ReceivedFrame.Payload.Length >= 2)
                {
                    // Unknown status bytes fall back to PinEnterWrong.
                    PinStatus enumPinStatus = PinStatus.PinEnterWrong;
                    switch (args.ReceivedFrame.Payload[1])
                    {
                        case 0x00:
                            enumPinStatus = PinStatus.PinEnterOk;
                            break;
                        case 0x01:
                            enumPinStatus = PinStatus.PinEnterWrong;
                            break;
                        case 0x02:
                            enumPinStatus = PinStatus.PinEnterCanceled;
                            break;
                    }
                    // The event is raised with the original sender rather than with this service.
                    PinStateChanged(sender, new PinStatusEventArgs() { PinStatus = enumPinStatus });
                }
            }
            else
            {
                base.OnCommandFrameReceived(sender, args);
            }
        }
    }
}

/*
 * Provides the debug channel to the controller on service access point 63. Outgoing debug commands
 * are sent as zero-terminated ISO 8859-1 text. Incoming successful frames are decoded to text,
 * logged when logging is on, and raised through DebugInfoReceived when they are debug-info
 * confirmations. The single instance is created on first access and registered with the service
 * manager under that SAPI, and incoming frames are handled in OnCommandFrameReceived.
 */
using Symelor.Garlenor.PumoriController.Communication;
using Symelor.Garlenor.PumoriController.EventArguments;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System.Reflection;

namespace Symelor.Garlenor.PumoriController.Services.Debugging
{
    internal class DebuggingService : Service
    {
        #region Constants

        internal const byte SAPI = 63;

        #endregion

        #region Events

        internal event DebugInfoReceivedEventHandler DebugInfoReceived;

        #endregion

        #region Static Fields and Properties

        private static DebuggingService _Instance;
        /// <summary>
        /// Created on first access and registered with ServiceManager under SAPI; later calls
        /// return the same instance without registering it again.
        /// </summary>
        internal static DebuggingService Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new DebuggingService();
                    ServiceManager.Instance.AddService(_Instance, SAPI);
                }
                return _Instance;
            }
        }

        #endregion

        #region Fields and Properties

        /// <summary>
        /// Gets the SAPI of the debugging service.
        /// </summary>
        internal override byte Sapi => SAPI;

        #endregion

        #region Constructors
        /// <summary>
        /// A singleton - so the constructor is made private.
        /// </summary>
        private DebuggingService()
        { }

        #endregion

        #region Methods

        /// <summary>
        /// Frames whose result is not Successful are ignored. Text is decoded from byte 1 on,
        /// skipping the leading identifier byte, and it is decoded at most once: the logging step
        /// stores the string and the event step reuses it.
        /// </summary>
        internal override void OnCommandFrameReceived(object sender, CommandFrameReceivedEventArgs args)
        {
            string debugInfoString = null;
            if (args.Result == ResultCodes.CommunicationResult.Successful)
            {
                // Logging decodes every successful frame, whatever its first byte holds.
                if(Logger.IsOn)
                {
                    int index = 1;
                    debugInfoString = args.ReceivedFrame.Payload.ToAsciiStringZeroTerminated(StringEncoding.ISO_8859_1, ref index);
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Debug, debugInfoString);
                }

                if (DebugInfoReceived != null)
                {
                    // The event needs more than two payload bytes and the debug-info confirmation
                    // identifier in byte 0; any other frame raises nothing.
                    if(args.ReceivedFrame.Payload.Length > 2)
                    {
                        if (args.ReceivedFrame.Payload[0] == (byte)DebuggingServiceConfirmationId.DebugInfoConfirmation)
                        {
                            if (debugInfoString == null)
                            {
                                int index = 1;
                                debugInfoString = args.ReceivedFrame.Payload.ToAsciiStringZeroTerminated(StringEncoding.ISO_8859_1, ref index);
                            }

                            DebugInfoReceived.Invoke(this, new DebugInfoReceivedEventArgs(debugInfoString));
                        }

                    }
                }
            }
        }

        internal void SendDebugCommand(string debugCommand)
        {
            if(!string.IsNullOrEmpty(debugCommand))
            { 
                // Two extra bytes: byte 0 stays zero from allocation, the text starts at byte 1,
                // and the last byte is the zero terminator, so "ab" gives the four bytes 00 61 62
                // 00.
                byte[] debugCommandData = new byte[2 + debugCommand.Length];
                int index = 1;
                debugCommand.ToAsciiByteArrayZeroTerminated(StringEncoding.ISO_8859_1, debugCommandData, ref index);
                Frame frame = new Frame(Sapi, debugCommandData);
                // The escaped bytes of the frame, not the raw payload, are handed to the
                // communication manager; this method does not wait for a reply.
                CommunicationManager.Instance.SendFrame(frame.EscapedFrame);
            }
        }

       
        #endregion
    }
}

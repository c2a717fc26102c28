/*
 * Carries the outcome of a connection request: the new connection state and, depending on the
 * constructor used, either a reason or the device's capability to store multiple keyplans.
 */
namespace Symelor.Garlenor.SmartCom
{
	/// <summary>
	/// Argument of event following the connection request.
	/// </summary>
	public class ConnectionEventArgs
	{
		private ConnectionEventTypes _ConnectionState;
		public ConnectionEventTypes ConnectionState { get { return _ConnectionState; }}

        private EventReason _Reason;
        public EventReason Reason => _Reason;

        /// <summary>
        /// To get the current capability of the PD to store multiple keyplans
        /// </summary>
        public bool MultipleKeyplansAllowed => _MultipleKeyplansAllowed;
        /// <summary>
        /// Stays true unless the third constructor supplies a value; the first two constructors
        /// never change it.
        /// </summary>
        private bool _MultipleKeyplansAllowed = true;

        public ConnectionEventArgs(ConnectionEventTypes connectionState)
        {
            _ConnectionState = connectionState;
            _Reason = EventReason.NoReason;
        }
        /// <summary>
        /// Only this overload sets a reason; the other two report NoReason.
        /// </summary>
        public ConnectionEventArgs(ConnectionEventTypes connectionState, EventReason reason)
        {
            _ConnectionState = connectionState;
            _Reason = reason;
        }
        public ConnectionEventArgs(ConnectionEventTypes connectionState, bool multipleKeyplansAllowed)
        {
            _ConnectionState = connectionState;
            _Reason = EventReason.NoReason;
            _MultipleKeyplansAllowed = multipleKeyplansAllowed;
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public enum EventReason
        {
            /// <summary>
            /// Members are implicitly numbered 0 to 5 in declaration order, so reordering them
            /// changes their numeric values.
            /// </summary>
            NoReason,
            RemoteDisconnected,
            CarrierNotAvailable,
            RemoteNotAvailable,
            PdVersionConflict,
            ProtocolConflict
        }
    }
}

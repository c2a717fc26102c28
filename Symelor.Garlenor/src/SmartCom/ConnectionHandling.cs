/*
 * Stages a connection passes through, and the handler that receives an instance number with its
 * event arguments.
 */
namespace Symelor.Garlenor.SmartCom
{
	[System.Serializable()]
	[System.Reflection.Obfuscation( Exclude = true )]
	public enum ConnectionEventTypes
	{
		Connecting,

		Connected,

		Disconnecting,
		
		RemoteDisconnecting,

		Disconnected,
	}

	[System.Serializable()]
	public delegate void ConnectionEventDelegate(int instance, ConnectionEventArgs eventArgs);
}

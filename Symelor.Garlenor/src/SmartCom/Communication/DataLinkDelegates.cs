/*
 * Callback signatures a data link raises on connect, on disconnect with a reason, on command
 * signals or events with their frame, and on raw Legic data.
 */
namespace Symelor.Garlenor.SmartCom.Communication
{
	using Symelor.Garlenor.SmartCom.Communication;

	internal delegate void DataLinkConnectedDelegate(ConnectionEventArgs args);

	internal delegate void DataLinkDisconnectedDelegate(ConnectionEventArgs.EventReason reason);

	internal delegate void DataLinkSignalReceivedDelegate(Signal.CommandCode command, byte[] frame);

	internal delegate void DataLinkLegicDataReceivedDelegate(byte[] data);

	internal delegate void DataLinkEventReceivedDelegate(Signal.CommandCode command, byte[] frame);
}

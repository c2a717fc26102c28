/*
 * Handler called with the sender and details of a protocol conflict.
 */
namespace Symelor.Garlenor.SmartCom
{
	#region ProtocolConflictHandler
	public delegate void ProtocolConflictHandler(object sender, ProtocolConflictEventArgs args);
	#endregion
}

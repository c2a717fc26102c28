/*
 * Handler that receives a raw Legic response as bytes.
 */
namespace Symelor.Garlenor.SmartCom
{
	#region LegicResponseReceivedDelegate
	public delegate void LegicResponseReceivedDelegate(byte [] response);
	#endregion
}

using System.Reflection;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.SmartCom
{
	/// <summary>
	/// Handling of the SmartCom Configurations
	/// </summary>
	public class SmartComConfiguration
	{
		/// <summary>
		/// Gets the max number of concurrent virtual channel instances
		/// </summary>
		public static int MaxChannelNumber => 2;

		/// <summary>
		/// Gets all serial port information
		/// </summary>
		/// <returns>List of object with information about all installed serial ports.</returns>
		public static Data.SerialPortInfo[] GetSerialPortInfo() {
			if (Logger.IsOn)
				Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "GetSerialPortInfo()");

			// Returns the result of SystemConfig without checking or caching it.
			return SystemConfig.GetSerialPortInfo();
			}
		}
}

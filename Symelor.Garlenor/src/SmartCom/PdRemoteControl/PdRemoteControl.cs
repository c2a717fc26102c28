using System;

using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Drivers;

namespace Symelor.Garlenor.SmartCom.PdRemoteControl
{
	/// <summary>
	/// This delegate type is used to register for the TextReceived event.
	/// </summary>
	public delegate void RemoteTextReceivedHandler(string text);

	/// <summary>
	/// Text (AT command) access to a PD: opens its port at the default rate in text mode, passes
	/// each received line to TextReceived and sends lines with WriteLine. The driver is chosen by
	/// the configuration, as for reading the firmware version.
	/// </summary>
	public static class PdRemoteControl
	{
		public static event RemoteTextReceivedHandler TextReceived;

		private static HighLevelDriver _Driver = null;

		/// <summary>
		/// Returns false when the configuration has no text driver or the port can't be opened.
		/// </summary>
		public static bool Open(ConfigBase config)
		{
			Close();
			HighLevelDriver driver;
			if (config.GetType() == typeof(ConfigSerialVirtual))
			{
				driver = new HighLevelDriverSerialPort(0, true);
			}
			else if (config.GetType() == typeof(ConfigSerial))
			{
				driver = new HighLevelDriverSerialPort(0, false);
			}
			else if (config.GetType() == typeof(ConfigUsb))
			{
				driver = new HldUsb(0);
			}
			else
			{
				return false;
			}

			driver.Configure(config);
			try
			{
				if (!driver.OpenPhysical((HighLevelDriver.BaudRate)config.DefaultBaudRate))
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				SystemDebugLog.WriteLine("PdRemoteControl, error while opening port: " + ex.Message);
				return false;
			}
			driver.Mode = HighLevelDriver.EnumMode.TextMode;
			driver.TextReceived += Driver_TextReceived;
			_Driver = driver;
			return true;
		}

		public static void WriteLine(string text)
		{
			if (_Driver == null)
			{
				throw new InvalidOperationException("PdRemoteControl is not open");
			}
			_Driver.WriteString(text);
		}

		public static void Close()
		{
			if (_Driver != null)
			{
				_Driver.TextReceived -= Driver_TextReceived;
				_Driver.ClosePhysical(false);
				_Driver = null;
			}
		}

		private static void Driver_TextReceived(string text)
		{
			RemoteTextReceivedHandler handler = TextReceived;
			if (handler != null)
			{
				handler(text);
			}
		}
	}
}

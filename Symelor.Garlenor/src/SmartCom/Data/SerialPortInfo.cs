namespace Symelor.Garlenor.SmartCom.Data
{
	using Microsoft.Win32;
	using Symelor.Garlenor.SmartCom.Control;
	using System;
	using System.ComponentModel;

	#region SerialPortInfo
	/// <summary>
	/// Contains information about a port of a local serial connection. The numbering always starts with 1 for COM1.
	/// </summary>
	[Serializable()]
	public class SerialPortInfo
	{
		private int _portNumber;
		private string _portDescriptor;
        [Obsolete("The public field 'portFullName' has been deprecated, and will no longer be supported, because the names of registry entries are not read any more."), Browsable(false)]
        public string _portFullName;

		/// <summary>
		/// One-based, so 1 is COM1. The constructor leaves 0 until a port is assigned.
		/// </summary>
		public int portNumber { get { return _portNumber; } set { _portNumber = value; } }
		public string portDescriptor { get { return _portDescriptor; } set { _portDescriptor = value; } }

		public SerialPortInfo()
		{
			portNumber = 0;
			portDescriptor = "";
		}

        /// <summary>
        /// Returns the port's descriptor.
        /// </summary>
		public override string ToString()
		{
			// Returns an empty string until a descriptor is set.
			return portDescriptor;
		}
	}
	#endregion
}

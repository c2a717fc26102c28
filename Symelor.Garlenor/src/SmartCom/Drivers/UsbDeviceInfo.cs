/*
 * Describes one USB device by name, serial number, numeric id and accessibility, and classifies it
 * by two fixed serial numbers or a name substring. Internal setters let the enumerating code fill
 * in the fields, while public members only read them. Equality compares the name, the derived
 * device type, the serial number and accessibility.
 */
using System;

namespace Symelor.Garlenor.SmartCom.Drivers
{
	public class UsbDeviceInfo
	{
		/// <summary>
		/// Pd1364 and PD1364 are the same value, so both spellings compare equal.
		/// </summary>
		public enum DeviceType
		{
            Pd1364,
            PD1364 = Pd1364,
            BelreTix,
			Unkown
		};

        private string _DeviceName;
	    internal string DeviceNameInternal
	    {
            get { return _DeviceName; }
            set { _DeviceName = value; }
        }

        private string _SerialNumber;
        internal string SerialNumberInternal
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; }
        }

	    private uint _Id;

	    private bool _Accessible;
	    internal bool AccessibleInternal
	    {
            get { return _Accessible; }
            set { _Accessible = value; }
        }

        public string DeviceName { get { return _DeviceName; } }
        public string SerialNumber { get { return _SerialNumber; } }

        public uint LocationId { get; set; }

        public uint Id { get { return _Id; } }

        public bool Accessible { get { return _Accessible; } }

        /// <summary>
        /// The serial numbers are checked first, so a device with one of the two listed serials is
        /// Pd1364 even if its name also matches. The name test lowercases the name before
        /// searching.
        /// </summary>
        public DeviceType Device
	    {
	        get
	        {
	            if (SerialNumber.Equals("86208620") || SerialNumber.Equals("86208621"))
	                return DeviceType.Pd1364;

                if (DeviceName.ToLower().Contains("b-net 9107"))
	                return DeviceType.BelreTix;

	            return DeviceType.Unkown;
	        }
	    }


        internal UsbDeviceInfo(uint id, string name, string serial)
        {
            _Id = id;
            _DeviceName = name;
            _SerialNumber = serial;
        }

        /// <summary>
        /// For a device known only by its serial number: the name is set to a placeholder and the
        /// device is marked inaccessible.
        /// </summary>
        internal UsbDeviceInfo(string serial)
		{
            _DeviceName = "UNKOWN";
            _SerialNumber = serial;
            _Accessible = false;
        }

        /// <summary>
        /// Leaves the name empty and sets the serial to a placeholder, so Device returns Unkown.
        /// </summary>
        internal UsbDeviceInfo(uint id)
        {
            _Id = id;
            _DeviceName = "";
            _SerialNumber = "UNKOWN";
        }

		public override string ToString()
		{
			return this.DeviceName + "  #" + this.SerialNumber + " accessible: " + _Accessible;
		}

        /// <summary>
        /// LocationId and Id play no part in equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            UsbDeviceInfo deviceInfo = obj as UsbDeviceInfo;

            if (deviceInfo == null)
                return false;

            if (!deviceInfo.DeviceName.Equals(this.DeviceName))
                return false;

            if (!deviceInfo.Device.Equals(this.Device))
                return false;

            if (!deviceInfo.SerialNumber.Equals(this.SerialNumber))
                return false;

            if (!deviceInfo.Accessible.Equals(this.Accessible))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}

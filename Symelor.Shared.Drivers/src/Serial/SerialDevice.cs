/*
 * A device entry for one serial port that is reached through a plain SerialDriver.
 * GetAvailableDevices creates one device and one unopened driver for each port name the OS
 * reports, all sharing the given settings object. Name and ToString return PortName. Equality and
 * hashing combine DeviceBase equality with the port name.
 */
#region using System
using System;
using System.Collections.Generic;
using System.IO.Ports;
#endregion
#region using

#endregion

namespace Symelor.Shared.Drivers.Serial
{
    [Serializable]
    public class SerialDevice : DeviceBase
    {
        public string PortName { get; set; }

        public override string Name
        {
            get { return PortName; }
        }

        public SerialDevice(IDriver driver) : base(driver)
        {
            
        }

        public static bool operator ==(SerialDevice left, SerialDevice right)
        {
            // object.Equals handles nulls on either side and then calls the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(SerialDevice left, SerialDevice right)
        {
            return !Equals(left, right);
        }

        public static List<SerialDevice> GetAvailableDevices(SerialSettings settings)
        {
            var list = new List<SerialDevice>();
            var serialPortNames = SerialPort.GetPortNames();

            foreach (var port in serialPortNames)
            {
                // Every driver holds the same SerialSettings reference, so later changes affect
                // all of them.
                var driver = new SerialDriver(port, settings);
                list.Add(new SerialDevice(driver)
                {
                    PortName = port
                });
            }   
            return list;
        }

        public override string ToString()
        {
            return PortName;
        }

        /// <summary>
        /// A null or non-SerialDevice argument makes this one sort after it. Names use
        /// culture-aware comparison, so "COM10" comes before "COM2".
        /// </summary>
        public int CompareTo(IDevice other)
        {
            var device = other as SerialDevice;
            if (device == null)
                return 1;

            return string.Compare(PortName, device.PortName);
        }

        public override bool Equals(object obj)
        {
            var device = obj as SerialDevice;
            // Only objects that cast to SerialDevice can be equal.
            return device != null && Equals(device); 
        }

        public bool Equals(SerialDevice other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return base.Equals(other) && Equals(other.PortName, PortName);
        }

        public override int GetHashCode()
        {
            // A null or empty port name contributes 0 to the combined hash.
            return base.GetHashCode() * 397 ^ (string.IsNullOrEmpty(PortName) ? 0 : PortName.GetHashCode());
        }

    }
}

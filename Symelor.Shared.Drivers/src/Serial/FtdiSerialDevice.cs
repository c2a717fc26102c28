/*
 * A device entry for one serial port that is reached through an FtdiSerialDriver.
 * GetAvailableDevices builds one device and one unopened driver for each port name the OS reports,
 * and every driver holds the same SerialSettings reference. Name and ToString return PortName.
 * Equality and hashing combine DeviceBase equality with the port name.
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
    public class FtdiSerialDevice : DeviceBase
    {
        public string PortName { get; set; }

        public override string Name
        {
            get { return PortName; }
        }

        public FtdiSerialDevice(FtdiSerialDriver driver)
            : base(driver)
        {
        }

        public static bool operator ==(FtdiSerialDevice left, FtdiSerialDevice right)
        {
            // object.Equals returns true for two nulls and false when only one side is null;
            // otherwise it calls the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(FtdiSerialDevice left, FtdiSerialDevice right)
        {
            return !Equals(left, right);
        }

        public static List<FtdiSerialDevice> GetAvailableDevices(SerialSettings settings)
        {
            var list = new List<FtdiSerialDevice>();
            var serialPortNames = SerialPort.GetPortNames();

            foreach (var port in serialPortNames)
            {
                // All drivers get the same settings object, so changing it later affects every
                // device in the list.
                var driver = new FtdiSerialDriver(port, settings);
                list.Add(new FtdiSerialDevice(driver)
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
        /// A null or non-FTDI device makes this one sort after it. Port names use culture-aware
        /// string comparison, so "COM10" sorts before "COM2".
        /// </summary>
        public int CompareTo(IDevice other)
        {
            var device = other as FtdiSerialDevice;
            if (device == null)
                return 1;

            return string.Compare(PortName, device.PortName);
        }

        public override bool Equals(object obj)
        {
            var device = obj as FtdiSerialDevice;
            // A plain SerialDevice on the same port never equals an FtdiSerialDevice, because the
            // cast fails.
            return device != null && Equals(device);
        }

        public bool Equals(FtdiSerialDevice other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return base.Equals(other) && Equals(other.PortName, PortName);
        }

        public override int GetHashCode()
        {
            // A null or empty port name contributes 0, so only the base hash is left.
            return base.GetHashCode() * 397 ^ (string.IsNullOrEmpty(PortName) ? 0 : PortName.GetHashCode());
        }

    }
}

/*
 * Finds the COM port names of USB devices by reading the Plug and Play enumeration tree in the
 * local machine registry instead of WMI. GeneralSearcher uses it when both WMI lookups fail. Every
 * overload reduces its input to two id strings and ends in the string overload, which scans the
 * USB subkeys whose names contain both ids. A port name is returned only if it is stored in a
 * device's Device Parameters key and is also among the ports reported by SerialPort.GetPortNames.
 * Errors are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using Microsoft.Win32;

namespace Symelor.Shared.Drivers.PortMonitoring.VirtualComPort
{
    public class RegistrySearcher : GeneralSearcher
    {
        /// <summary>
        /// Calls this class's string overload, so the parsed ids go straight to the registry scan
        /// without trying WMI.
        /// </summary>
        public static List<string> GetVirtualComPorts(string searchString)
        {
            string vendorId = null;
            string productId = null;

            // The id must start right after the marker and be four characters long. A missing
            // marker leaves the id null, and the lookup then matches on the other id only.
            int index = searchString.ToUpper().IndexOf("VID_");
            if (index >= 0)
            {
                vendorId = searchString.Substring(index + 4, 4);
            }

            index = searchString.ToUpper().IndexOf("PID_");
            if (index >= 0)
            {
                productId = searchString.Substring(index + 4, 4);
            }

            return GetVirtualComPorts(vendorId, productId);
        }

        public static List<string> GetVirtualComPorts(VidPidPair vendorIdProductIdPair)
        {
            return GetVirtualComPorts(vendorIdProductIdPair.VendorId.ToByteArrayBigEndian().ToHexStringBigEndian(),
                vendorIdProductIdPair.ProductId.ToByteArrayBigEndian().ToHexStringBigEndian());
        }

        /// <summary>
        /// Returns null for an empty list. Otherwise it returns the first result with later ports
        /// appended only if not yet present, so [COM4] and [COM4, COM7] give [COM4, COM7]. An
        /// exception on any pair ends the loop and discards the ports gathered so far.
        /// </summary>
        public static List<string> GetVirtualComPorts(List<VidPidPair> vendorIdProductIdPairs)
        {
            List<string> comPorts = null;
            foreach (VidPidPair pair in vendorIdProductIdPairs)
            {
                List<string> ports = GetVirtualComPorts(pair.VendorId.ToByteArrayBigEndian().ToHexStringBigEndian(),
                    pair.ProductId.ToByteArrayBigEndian().ToHexStringBigEndian());
                if (ports != null)
                {
                    if (comPorts == null)
                    {
                        comPorts = ports;
                    }
                    else
                    {
                        foreach (string port in ports)
                        {
                            if (!comPorts.Contains(port))
                            {
                                comPorts.Add(port);
                            }
                        }
                    }
                }
            }
            return comPorts;
        }

        public static List<string> GetVirtualComPorts(ushort vid, ushort pid)
        {
            return GetVirtualComPorts(vid.ToByteArrayBigEndian().ToHexStringBigEndian(), pid.ToByteArrayBigEndian().ToHexStringBigEndian());
        }

        /// <summary>
        /// Walks three registry levels. Enum\USB holds one key per VID/PID combination, each of
        /// those holds one key per device instance, and each instance has a Device Parameters key
        /// whose PortName value names the port. With both ids null, every USB device is checked.
        /// </summary>
        public static List<string> GetVirtualComPorts(string vid, string pid)
        {
            List<string> deviceIdentifiers = new List<string>();

            try
            {
                // These are the port names the system reports now, and each PortName read from the
                // registry is kept only if it appears in this list.
                string[] ports = SerialPort.GetPortNames();

                // 1. Check USB section
                using (RegistryKey vidPidUsb = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB"))
                {
                    // OpenSubKey returns null when the key is missing, so a machine without the
                    // USB key gives an empty list rather than an error.
                    if (vidPidUsb != null)
                    {
                        string[] vidPidSection = vidPidUsb.GetSubKeyNames();
                        if (vidPidSection != null && vidPidSection.Length > 0)
                        {
                            // Every matching VID/PID subkey is used. Substring matching
                            // means an id such as "VID_12" can pick the key of a different device.
                            foreach (string vidPidKey in vidPidSection.Where(p => (vid == null || p.ToUpper().Contains("VID_" + vid.ToUpper())) && (pid == null || p.ToUpper().Contains("PID_" + pid.ToUpper()))))

                            if (vidPidKey != null && !vidPidKey.Equals(string.Empty))
                            {
                                // Each matching key is opened by its full path. Its subkeys are
                                // the separate instances of that device, and all of them are
                                // scanned.
                                using (RegistryKey deviceAdapterId = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + vidPidKey))
                                {
                                    if (deviceAdapterId != null)
                                    {
                                        string[] deviceAdapterIdKeys = deviceAdapterId.GetSubKeyNames();
                                        if (deviceAdapterIdKeys != null && deviceAdapterIdKeys.Length > 0)
                                        {
                                            foreach (string adapterIdKey in deviceAdapterIdKeys)
                                            {
                                                // An instance without a Device Parameters key is
                                                // skipped.
                                                using (RegistryKey deviceParams = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB\" + vidPidKey + "\\" + adapterIdKey + "\\Device Parameters"))
                                                {
                                                    if (deviceParams != null)
                                                    {
                                                        // The cast expects a string value. Any other value
                                                        // type throws InvalidCastException, which the catch
                                                        // below logs and rethrows.
                                                        string portName = (string)deviceParams.GetValue("PortName");
                                                        if (portName != null && !portName.Equals(string.Empty))
                                                        {
                                                            if (ports.Contains(portName))
                                                            {
                                                                // If two instances of one device share a port name,
                                                                // it is added twice, because duplicates are not
                                                                // removed here.
                                                                deviceIdentifiers.Add(portName);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return deviceIdentifiers;
            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.WARN, "Error while reading COM ports from registry " + ex.Message);
                }

                // Every exception type is rethrown, and GeneralSearcher calls this lookup last
                // without a further catch, so the error reaches that caller.
                throw ex;
            }
        }
    }
}

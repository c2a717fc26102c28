using System;
using System.Collections.Generic;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;
using System.Reflection;
using System.Management;

namespace Symelor.Shared.Drivers.PortMonitoring.VirtualComPort
{
    /// <summary>
    /// Finds USB virtual serial ports by matching VID_ and PID_ markers in the WMI
    /// MSSerial_PortName instance names.
    /// </summary>
    public class WmiSearcher : GeneralSearcher
    {
        /// <summary>
        /// Takes the four characters after "VID_" and after "PID_", found without regard to case. A
        /// missing marker leaves that id null. The string must hold four characters after each
        /// marker, or Substring throws.
        /// </summary>
        public static List<string> GetVirtualComPorts(string searchString)
        {
            string vendorId = null;
            string productId = null;

            int vendorIdIndex = searchString.ToUpper().IndexOf("VID_");

            if (vendorIdIndex >= 0)
            {
                vendorId = searchString.Substring(vendorIdIndex + 4, 4);
            }

            int productIdIndex = searchString.ToUpper().IndexOf("PID_");

            if (productIdIndex >= 0)
            {
                productId = searchString.Substring(productIdIndex + 4, 4);
            }
            
            // A null vendorId or productId reaches the string overload, which then matches on the
            // other id only.
            return GetVirtualComPorts(vendorId, productId);
        }

        /// <summary>
        /// Gets the available serial ports and tries to match the vendor id and product id with the given pair
        /// </summary>
        /// <returns>A <see cref="List{string}"/> object holding the matching serial ports</returns>
        public static List<string> GetVirtualComPorts(VidPidPair vendorIdProductIdPair)
        {
            return GetVirtualComPorts(vendorIdProductIdPair.VendorId.ToByteArrayBigEndian().ToHexStringBigEndian(),
                vendorIdProductIdPair.ProductId.ToByteArrayBigEndian().ToHexStringBigEndian());
        }

        /// <summary>
        /// Gets the available serial ports and tries to match the vendor id and product id if contained in the list 
        /// by comparing each item in the list to the wmi serial port properties.
        /// </summary>
        /// <returns>A <see cref="List{string}"/> object holding the matching serial ports. Null if the list of pairs is empty</returns>
        public static List<string> GetVirtualComPorts(List<VidPidPair> vendorIdProductIdPairs)
        {
            // Result stays null when the list is empty, so callers must check for null as well as
            // for an empty list.
            List<string> result = null;

            foreach (VidPidPair item in vendorIdProductIdPairs)
            {
                var ports = GetVirtualComPorts((item.VendorId.ToByteArrayBigEndian()).ToHexStringBigEndian(), (item.ProductId.ToByteArrayBigEndian()).ToHexStringBigEndian());
                if (ports != null)
                {
                    if (result == null)
                    {
                        // The first list is reused as the result and later matches are appended to
                        // it. Ports already present are skipped, so each port appears once.
                        result = ports;
                    }
                    else
                    {
                        foreach (string port in ports)
                        {
                            if (!result.Contains(port))
                            {
                                result.Add(port);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the available serial ports and tries to match the vendor id and product id
        /// </summary>
        /// <returns>A <see cref="List{string}"/> object holding the matching serial ports</returns>
        public static List<string> GetVirtualComPorts(ushort vid, ushort pid)
        {
            return GetVirtualComPorts((vid.ToByteArrayBigEndian()).ToHexStringBigEndian(),
                (pid.ToByteArrayBigEndian()).ToHexStringBigEndian());
        }

        /// <summary>
        /// Gets the available serial ports and tries to match the vendor id and product id.
        /// </summary>
        /// <returns>A <see cref="List{string}"/> object holding the matching serial ports</returns>
        public static List<string> GetVirtualComPorts(string vid, string pid)
        {
            // Returns an empty list when WMI is reachable but no instance name holds both markers.
            var comPorts = new List<string>();

            try
            {
                var scope = new ManagementScope("\\root\\WMI");
                scope.Options.EnablePrivileges = true;
                // Impersonation and enabled privileges are set before the query because the
                // root\WMI namespace may refuse reading serial port names otherwise.
                scope.Options.Impersonation = ImpersonationLevel.Impersonate;

                var searcher = new ManagementObjectSearcher(
                    scope, 
                    new SelectQuery("SELECT InstanceName, PortName FROM MSSerial_PortName"));

                foreach (ManagementObject objPortName in searcher.Get())
                {
                    // The match is a plain substring test, so "VID_" plus a shorter id also
                    // matches longer ids that begin with it. The ids must therefore be given as
                    // four hex digits.
                    if ((vid == null || objPortName["InstanceName"].ToString().ToUpper().Contains("VID_" + vid.ToUpper())) 
                        && (pid == null || objPortName["InstanceName"].ToString().ToUpper().Contains("PID_" + pid.ToUpper())))
                    {
                        comPorts.Add(objPortName["PortName"].ToString());
                    }
                }

                return comPorts;
            }
            catch (ManagementException ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);

                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Error,
                        "No access to WMI for reading COM ports " + ex.Message);
                }
                // Logs only when logging is on, then rethrows, so callers always see the
                // ManagementException.
                throw ex;
            }
        }
    }
}

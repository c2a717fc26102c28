/*
 * Finds the port identifiers of serial devices whose Plug and Play id contains a given vendor id
 * and product id, by querying the local WMI CIMV2 namespace. Every overload turns its input into
 * two id strings and ends in the three-argument string overload, which runs the query. A null id
 * there matches any device. The list overloads run one query per pair and merge the results. Query
 * failures are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Drivers.PortMonitoring.VirtualComPort
{
    public class CimV2Searcher : GeneralSearcher
    {
        /// <summary>
        /// Example: for "USB\VID_12ab&amp;PID_34CD\5" the markers are found in the uppercase copy,
        /// but Substring reads the original text, giving vendor "12ab" and product "34CD". This
        /// overload calls this class's own string overload, not the fallback chain in
        /// GeneralSearcher.
        /// </summary>
        public static List<string> GetVirtualComPorts(string searchString)
        {
            string vendorId = null;
            string productId = null;

            // Takes the four characters after "VID_", matched case-insensitively. If the marker is
            // missing, the id stays null and the lookup matches on the other id only. If fewer than
            // four characters follow it, Substring throws.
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

        public static List<string> GetVirtualComPorts(List<VidPidPair> vendorIdProductIdPairs)
        {
            return GetVirtualComPorts(vendorIdProductIdPairs, "Win32_SerialPort");
        }

        /// <summary>
        /// Returns null for an empty pair list. Otherwise the first result becomes the accumulator
        /// itself, and later results add only ports not yet present: [COM3] then [COM3, COM5] gives
        /// [COM3, COM5]. Duplicates inside the first result are kept. A failure on any pair throws,
        /// and the ports already found are lost.
        /// </summary>
        public static List<string> GetVirtualComPorts(List<VidPidPair> vendorIdProductIdPairs, string targetInstance)
        {
            List<string> comPorts = null;
            foreach (VidPidPair pair in vendorIdProductIdPairs)
            {
                List<string> ports = GetVirtualComPorts(pair.VendorId.ToByteArrayBigEndian().ToHexStringBigEndian(),
                    pair.ProductId.ToByteArrayBigEndian().ToHexStringBigEndian(), targetInstance);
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

        public static List<string> GetVirtualComPorts(VidPidPair vendorIdProductIdPair, string targetInstance)
        {
            return GetVirtualComPorts(vendorIdProductIdPair.VendorId.ToByteArrayBigEndian().ToHexStringBigEndian(),
                vendorIdProductIdPair.ProductId.ToByteArrayBigEndian().ToHexStringBigEndian(), targetInstance);
        }

        public static List<string> GetVirtualComPorts(ushort vid, ushort pid)
        {
            return GetVirtualComPorts(vid.ToByteArrayBigEndian().ToHexStringBigEndian(), pid.ToByteArrayBigEndian().ToHexStringBigEndian());
        }

        public static List<string> GetVirtualComPorts(ushort vid, ushort pid, string targetInstance)
        {
            return GetVirtualComPorts(vid.ToByteArrayBigEndian().ToHexStringBigEndian(), pid.ToByteArrayBigEndian().ToHexStringBigEndian(), targetInstance);
        }

        public static List<string> GetVirtualComPorts(string vid, string pid)
        {
            return GetVirtualComPorts(vid, pid, "Win32_SerialPort");
        }

        /// <summary>
        /// A null vid or pid skips that part of the filter, so with both null every row of
        /// targetInstance is returned. Matching is a substring test on the uppercased PNPDeviceID,
        /// so the id text must follow "VID_" or "PID_" directly.
        /// </summary>
        public static List<string> GetVirtualComPorts(string vid, string pid, string targetInstance)
        {
            List<string> deviceIdentifiers = new List<string>();

            try {
                // The scope names the CIMV2 namespace on the local machine, and privileges and
                // impersonation are set on it before the searcher connects.
                ManagementScope scope = new ManagementScope(@"\root\CIMV2");
                scope.Options.EnablePrivileges = true;
                scope.Options.Impersonation = ImpersonationLevel.Impersonate;

                SelectQuery query = new SelectQuery("SELECT PNPDeviceID, DeviceID FROM " + targetInstance);
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);

                foreach (ManagementObject queryObj in searcher.Get())
                {
                    if ((vid == null || queryObj["PNPDeviceID"].ToString().ToUpper().Contains("VID_" + vid.ToUpper())) && (pid == null || queryObj["PNPDeviceID"].ToString().ToUpper().Contains("PID_" + pid.ToUpper())))
                    {
                        // For Win32_SerialPort, DeviceID holds the port name, such as COM3.
                        deviceIdentifiers.Add(queryObj["DeviceID"].ToString());
                    }
                }

                return deviceIdentifiers;
            }
            catch (ManagementException ex) {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                    Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.WARN, "No access to CIMV2 for reading COM ports " + ex.Message);
                }

                // Rethrowing lets GeneralSearcher catch the ManagementException and try its next
                // lookup.
                throw ex;
            }
        }
    }
}

/*
 * Finds a device's COM ports by vendor and product id, trying up to three lookups in turn:
 * CimV2Searcher first, then WmiSearcher if that throws ManagementException, then RegistrySearcher
 * if WmiSearcher throws one too. Each catch logs the exception when logging is on. Only
 * ManagementException triggers a fallback. Any other exception, and anything thrown by
 * RegistrySearcher, reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Reflection;
using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Drivers.PortMonitoring.VirtualComPort
{
    public abstract class GeneralSearcher
    {
        /// <summary>
        /// Parses the ids the same way the derived classes do, but hands them to the string
        /// overload below, so a search string also goes through the full fallback chain.
        /// </summary>
        public static List<string> GetVirtualComPorts(string searchString)
        {
            string vendorId = null;
            string productId = null;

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

        /// <summary>
        /// The inner catch handles only a CIMV2 failure. A ManagementException from the WmiSearcher
        /// call inside that catch escapes it and is caught by the outer block, which then uses the
        /// registry. The ushort ids are passed unchanged, and CimV2Searcher and RegistrySearcher
        /// convert them to hex themselves.
        /// </summary>
        public static List<string> GetVirtualComPorts(VidPidPair vendorIdProductIdPair)
        {
            try {
                try {
                    return CimV2Searcher.GetVirtualComPorts(vendorIdProductIdPair.VendorId, vendorIdProductIdPair.ProductId);
                }
                catch (ManagementException ex) {
                    if (Logger.IsOn)
                    {
                        Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                    }

                    return WmiSearcher.GetVirtualComPorts(vendorIdProductIdPair.VendorId, vendorIdProductIdPair.ProductId);
                }
            }
            catch (ManagementException ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }

                return RegistrySearcher.GetVirtualComPorts(vendorIdProductIdPair.VendorId, vendorIdProductIdPair.ProductId);
            }
        }

        /// <summary>
        /// The whole list goes to one searcher, so if CIMV2 fails on any pair, every pair is
        /// retried by the next lookup, not only the failing one. The result is null for an empty
        /// list.
        /// </summary>
        public static List<string> GetVirtualComPorts(List<VidPidPair> vendorIdProductIdPairs)
        {
            try
            {
                try
                {
                    return CimV2Searcher.GetVirtualComPorts(vendorIdProductIdPairs);
                }
                catch (ManagementException ex)
                {
                    if (Logger.IsOn)
                    {
                        Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                    }

                    return WmiSearcher.GetVirtualComPorts(vendorIdProductIdPairs);
                }
            }
            catch (ManagementException ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }

                return RegistrySearcher.GetVirtualComPorts(vendorIdProductIdPairs);
            }
        }

        public static List<string> GetVirtualComPorts(ushort vid, ushort pid)
        {
            try
            {
                try
                {
                    return CimV2Searcher.GetVirtualComPorts(vid, pid);
                }
                catch (ManagementException ex)
                {
                    if (Logger.IsOn)
                    {
                        Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                    }

                    return WmiSearcher.GetVirtualComPorts(vid, pid);
                }
            }
            catch (ManagementException ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }

                return RegistrySearcher.GetVirtualComPorts(vid, pid);
            }
        }

        /// <summary>
        /// A null vid or pid is passed through and acts as a wildcard in the CIMV2 and registry
        /// lookups.
        /// </summary>
        public static List<string> GetVirtualComPorts(string vid, string pid)
        {
            try
            {
                try
                {
                    return CimV2Searcher.GetVirtualComPorts(vid, pid);
                }
                catch (ManagementException ex)
                {
                    if (Logger.IsOn)
                    {
                        Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                    }

                    return WmiSearcher.GetVirtualComPorts(vid, pid);
                }
            }
            catch (ManagementException ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                }

                return RegistrySearcher.GetVirtualComPorts(vid, pid);
            }
        }
    }
}

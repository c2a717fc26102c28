/*
 * Lists the serial ports the operating system reports and returns those named "COM<n>" as
 * SerialPortInfo entries carrying both the full name and the parsed number. A dictionary keyed by
 * port name drops repeated names before the result is copied into an array. A name whose number
 * will not parse is logged and skipped while the loop carries on, and a failure of the enumeration
 * itself is logged and leaves an empty result. The "A1".."B2" debug entries only trace progress
 * and are written only when Logger.IsOn is set.
 */
using System;
using Symelor.Garlenor.SmartCom.Data;
using System.Security.Cryptography.X509Certificates;
using System.IO.Ports;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using Symelor.Shared.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;

namespace Symelor.Garlenor.SmartCom.Control
{
	internal class SystemConfig
	{
		internal const int MaxConnectionNb = 2;

        /// <summary>
        /// Gets a list of valid serial ports on this system
        /// </summary>
        /// <returns>A list of valid serial ports</returns>
        public static SerialPortInfo[] GetSerialPortInfo()
        {
            // Keyed by the full name such as "COM3", so a name reported twice yields a single
            // entry.
            Dictionary<string, SerialPortInfo> listPorts =
                new Dictionary<string, SerialPortInfo>();
            SerialPortInfo[] result;
            int index = 0;

            /* First fill a collection to ensure that we don't have redundant 
             * ports in our port list (For future use).
             */
            try
            {
                // GetPortNames runs once before the loop starts, so if it throws, nothing has been
                // collected and the outer handlers lead to the empty-array return.
                foreach (string portName in SerialPort.GetPortNames())
                {
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Found Port: " + portName);
                    }
                    // This try covers one port, so a bad name costs only that entry and the loop
                    // moves on to the next name.
                    try
                    {
                        // Names without the "COM" prefix are passed over silently apart from the
                        // "Found Port" entry already logged.
                        if (portName.StartsWith("COM"))
                        {

                            if (Logger.IsOn)
                            {
                                Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "A1");
                            }
                            /* Create object and fill it with data */
                            SerialPortInfo info = new SerialPortInfo();
                            info.portDescriptor = portName;
                            // Strips the three-letter prefix, e.g. "COM12" becomes "12", which the
                            // next step parses in base 10.
                            String shortName = portName.Remove(0, 3);
                            if (Logger.IsOn)
                            {
                                Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "A2");
                            }
                            // "12" gives 12, while a suffix such as "3a" throws FormatException
                            // and a value above 32767 throws OverflowException. Both are caught
                            // below before the dictionary add, so the entry is discarded.
                            info.portNumber = Convert.ToInt16(shortName, 10);
                            /* Add the object to the collection if the key is 
                             * not already in use 
                             */
                            if (!listPorts.ContainsKey(portName))
                            {
                                if (Logger.IsOn)
                                {
                                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "A3");
                                }
                                listPorts.Add(portName, info);
                            }
                            else
                            {
                                if (Logger.IsOn)
                                {
                                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "Key already in list: " + portName);
                                }
                            }
                        }
                        if (Logger.IsOn)
                        {
                            Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "A4");
                        }
                    }
                    catch (FormatException formatEX)
                    {
                        if (Logger.IsOn)
                        {
                            Logger.LogCatch(MethodInfo.GetCurrentMethod(), formatEX);
                        }
                    }
                    catch (OverflowException overflowEX)
                    {
                        if (Logger.IsOn)
                        {
                            Logger.LogCatch(MethodInfo.GetCurrentMethod(), overflowEX);
                        }
                    }
                    catch (ArgumentException argumentEX)
                    {
                        if (Logger.IsOn)
                        {
                            Logger.LogCatch(MethodInfo.GetCurrentMethod(), argumentEX);
                        }
                    }
                    catch (Exception unknownEX)
                    {
                        if (Logger.IsOn)
                        {
                            Logger.LogCatch(MethodInfo.GetCurrentMethod(), unknownEX);
                        }
                    }
                    if (Logger.IsOn)
                    {
                        Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "A5");
                    }
                }
            }
            catch (Win32Exception win32EX)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodInfo.GetCurrentMethod(), win32EX);
                }
            }
            catch (Exception unknownEX)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodInfo.GetCurrentMethod(), unknownEX);
                }
            }
            
            if (Logger.IsOn)
            {
                Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "B1");
            }
            
            /* Copy information to array */
            if (listPorts.Count == 0)
            {
                // Returns an empty array rather than null, so callers can loop over the result
                // without a null check.
                return new SerialPortInfo[0];
            }
            result = new SerialPortInfo[listPorts.Count];

            // The array follows the dictionary's enumeration order and is not sorted by port
            // number.
            foreach (KeyValuePair<String, SerialPortInfo> port in listPorts)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Debug, "B2");
                }
                result[index] = port.Value;
                index++;
            }
            return result;
        }


    }
}

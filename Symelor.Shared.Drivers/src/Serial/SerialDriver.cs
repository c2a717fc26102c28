/*
 * A DriverBase built on System.IO.Ports.SerialPort. OpenInternal creates a port from Settings,
 * opens it and flushes both buffers. SendDataInternal writes bytes. ReadBuffer takes whatever has
 * arrived. CloseInternal closes the port and sets Port to null. A null Port is the closed state.
 * Failed sends and reads close the port, and a failed send also raises a DriverClosed error.
 */
#region using System
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using Symelor.Shared.Diagnostics;

#endregion

namespace Symelor.Shared.Drivers.Serial
{
    public class SerialDriver : DriverBase
    {
        /// <summary>
        /// Read only when OpenInternal builds the port, so changes take effect on the next open.
        /// </summary>
        public SerialSettings Settings { get; set; }

        public string SerialPortName { get; private set; }

        /// <summary>
        /// Null when closed. Subclasses assign their own SerialPort type here.
        /// </summary>
        protected SerialPort Port { get; set; }

        public SerialDriver(string serialPortName, SerialSettings settings)
        {
            SerialPortName = serialPortName;
            Settings = settings;
        }

        protected override bool OpenInternal()
        {
            try
            {
                // A new port object is created on every open, using the line settings current at
                // that moment.
                Port = new SerialPort(SerialPortName, Settings.BaudRate, Settings.Parity, Settings.DataBits, Settings.StopBits);

                Port.Open();
                Port.DiscardInBuffer();
                Port.DiscardOutBuffer();

                if (Logger.IsOn) Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, "Serial Port is open.");

                return true;
            }
            catch (Exception ex)
            {
                if (Logger.IsOn) Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);

                // Closes any port that did open and sets Port to null before returning false.
                CloseInternal();

                return false;
            }
        }

        protected override void CloseInternal()
        {
            if (Port != null)
            {
                // Close is attempted only on an open port, but Port is set to null either way.
                if (Port.IsOpen)
                {
                    try
                    {
                        Port.Close();
                    }
                    catch (System.IO.IOException ex)
                    {
                        // Only IOException is caught here; any other exception from Close reaches
                        // the caller.
                        if (Logger.IsOn) Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                    }

                    Thread.Sleep(1);
                }

                Port = null;

                if (Logger.IsOn) Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, "Serial port closed.");

            }
        }

        protected override void SendDataInternal(List<byte> data)
        {
            try
            {
                // A missing or closed port raises a DriverClosed error event instead of throwing.
                if (Port != null && Port.IsOpen)
                {
                    Port.Write(data.ToArray(), 0, data.Count);
                }
                else
                {
                    FireErrorOccuredEvent(ErrorType.DriverClosed);
                }
            }
            catch (Exception ex)
            {
                if (Logger.IsOn) Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);

                // After a failed write Port becomes null, so every later send also reports
                // DriverClosed until the driver is opened again.
                CloseInternal();

                FireErrorOccuredEvent(ErrorType.DriverClosed);
            }
        }

        /// <summary>
        /// Returns the bytes read, an empty list when nothing is waiting, or null when the port is
        /// missing or closed, or after a failed read that closed it.
        /// </summary>
        protected override List<byte> ReadBuffer()
        {
            try
            {
                if (Port != null && Port.IsOpen)
                {
                    // The count is taken once; bytes that arrive after this are left for the next
                    // call.
                    var bytesToRead = Port.BytesToRead;
                    if (bytesToRead > 0)
                    {
                        var data = new byte[bytesToRead];
                        var count = Port.Read(data, 0, bytesToRead);
                        // Read can return fewer bytes than asked for. If 8 are pending and 5 come
                        // back, the array is cut to 5.
                        Array.Resize(ref data, count);
                        return new List<byte>(data);
                    }
                    return new List<byte>();
                }

            }
            catch (Exception ex)
            {
                if (Logger.IsOn) Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
                CloseInternal();
            }
            return null;
        }
    }
}

/*
 * A SerialDriver that opens an FtdiSerialPort instead of a plain SerialPort. It inherits closing,
 * sending and reading.
 */
#region using System
using System;
using System.IO.Ports;
using System.Reflection;
using Symelor.Shared.Diagnostics;

#endregion

namespace Symelor.Shared.Drivers.Serial
{
    public class FtdiSerialDriver : SerialDriver
    {
        public FtdiSerialDriver(string serialPortName, SerialSettings settings) : base(serialPortName, settings)
        {

        }

        protected override bool OpenInternal()
        {
            try
            {
                // The cast is needed because FtdiSerialPort hides Open with new rather than
                // overriding it. Called through the SerialPort-typed Port, the base Open would
                // run.
                Port = new FtdiSerialPort(SerialPortName, Settings.BaudRate, Settings.Parity, Settings.DataBits, Settings.StopBits);

                ((FtdiSerialPort)Port).Open();
                // FtdiSerialPort.Open logs and swallows its own failures. A failed open therefore
                // shows up here, when DiscardInBuffer throws on a port that is not open.
                Port.DiscardInBuffer();
                Port.DiscardOutBuffer();

                if (Logger.IsOn) Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Info, "Serial Port is open.");

                return true;
            }
            catch (Exception ex)
            {
                if (Logger.IsOn) Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);

                // Clears Port, along with any port that did open, so the driver is back in its
                // closed state before it returns false.
                CloseInternal();

                return false;
            }
        }
    }
}

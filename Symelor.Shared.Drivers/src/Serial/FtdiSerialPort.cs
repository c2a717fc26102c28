/*
 * A SerialPort subclass that suppresses finalization of its BaseStream once opened and
 * re-registers it before disposal. Errors from opening and disposing are logged instead of thrown.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Drivers.Serial
{
    public class FtdiSerialPort : SerialPort
    {
        public FtdiSerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits) : base(portName, baudRate, parity, dataBits, stopBits)
        {
        }

        public new void Open()
        {
            try
            {
                base.Open();
                // The stream's finalizer stays off while the port is open; Dispose(bool) turns it
                // back on.
                GC.SuppressFinalize(BaseStream);
            }
            catch (Exception ex)
            {
                // Open failures are only logged. The port stays closed, and callers have to detect
                // that themselves.
                if (Logger.IsOn) Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Hides Component.Dispose and goes straight to the overridden Dispose(bool).
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // This also runs through SerialPort.Close, while the port is still open. On a
                // closed port BaseStream throws, and the exception is only logged.
                GC.ReRegisterForFinalize(BaseStream);
            }
            catch (Exception ex)
            {
                if (Logger.IsOn) Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
            }
            // A separate try makes sure base disposal still runs when re-registration failed.
            try
            {
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                if (Logger.IsOn) Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
            }
        }
    }
}

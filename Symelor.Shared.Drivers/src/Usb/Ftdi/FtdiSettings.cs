using System;
using System.IO.Ports;

namespace Symelor.Shared.Drivers.Usb.Ftdi
{
    /// <summary>
    /// Line settings applied by FtdiPort.SetSettings after a D2XX port is opened. Timeouts are in
    /// milliseconds; zero leaves the D2XX default (no timeout).
    /// </summary>
    [Serializable]
    public class FtdiSettings
    {
        public UInt32 Baudrate { get; set; }

        public int DataBits { get; set; }

        public StopBits StopBits { get; set; }

        public Parity Parity { get; set; }

        public UInt32 ReadTimeOut { get; set; }

        public UInt32 WriteTimeOut { get; set; }
    }
}

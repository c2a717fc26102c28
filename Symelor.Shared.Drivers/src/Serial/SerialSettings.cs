/*
 * A serializable holder for the line parameters passed to the SerialPort constructor. The defaults
 * (0 baud, 0 data bits, StopBits.None) are rejected by that constructor, so they must be set
 * before opening.
 */
using System;
using System.IO.Ports;


namespace Symelor.Shared.Drivers.Serial
{
    [Serializable]
    public class SerialSettings
    {
        public int BaudRate { get; set; }

        public Parity Parity { get; set; }

        public StopBits StopBits { get; set; }

        public int DataBits { get; set; }

        public SerialSettings()
        {
            
        }
    }
}

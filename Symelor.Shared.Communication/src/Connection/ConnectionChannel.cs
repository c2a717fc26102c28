namespace Symelor.Shared.Communication.Connection
{
    /// <summary>
    /// The physical link to the device; VirtualSerial is a serial port provided by a device driver.
    /// </summary>
    public enum ConnectionChannel
    {
        /// <summary>
        /// USB Connection
        /// </summary>
        Usb,
        /// <summary>
        /// Serial Connection
        /// </summary>
        Serial,
        /// <summary>
        /// Serial Connection with G5 Driver - D8 Driver and BCS2 Driver => VirtualSerial
        /// </summary>
        VirtualSerial,
        /// <summary>
        /// Ethernet Connection
        /// </summary>
        Ethernet,

        /// <summary>
        /// Other names of the channels above, as callers use them.
        /// </summary>
        Com = Serial,
        VCom = VirtualSerial
    }
}

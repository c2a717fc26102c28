/*
 * Opens, reads and writes one FTDI port chosen by serial number and location id, through a fresh
 * FtdiPort created on every open. OpenInternal opens the port and, when the open-forced flag is
 * set, cycles it, closes it and reopens it with retries before it applies Settings. An exception
 * during open closes the port and clears it. Sending writes only to an open port and otherwise
 * raises a DriverClosed error. Reading returns the bytes that are waiting, and a read failure
 * closes the port. The static members pass straight through to FtdiPort.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Drivers.Usb.Ftdi
{
    public class FtdiDriver : DriverBase
    {
        #region Properties

        public static bool IsLowLevelDriverAvailable => FtdiPort.IsLowLevelDriverAvailable;

        public FtdiSettings Settings { get; set; }

        /// <summary>
        /// If serial-number is empty, the location-id is set (for example to get the settings device, if two devices are connected).
        /// </summary>
        public UInt32 LocationId { get; private set; }

        /// <summary>
        /// Set by the FtdiDevice constructor that takes openForced; read only in OpenInternal.
        /// </summary>
        internal bool IsOpenForcedActive { get; set; }

        /// <summary>
        /// Null before the first open; CloseInternal and the exception path in OpenInternal set it
        /// back to null.
        /// </summary>
        private FtdiPort Port { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FtdiDriver" /> class.
        /// </summary>
        public FtdiDriver(string serialNumber, UInt32 locationId, FtdiSettings settings)
        {
            SerialNumber = serialNumber;
            LocationId = locationId;
            Settings = settings;
        }

        #endregion

        #region Static Methods

        public static Version GetLibraryVersion()
        {
            return FtdiPort.GetLibraryVersion();
        }

        #endregion

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(SerialNumber))
            {
                return $"FtdiDriver, Device-SN: {SerialNumber}, Device-LocationID: {LocationId}";
            }

            return base.ToString();
        }

        /// <summary>
        /// This and CyclePort use Port directly, so they need a prior open; while Port is null they
        /// throw.
        /// </summary>
        internal bool ProgrammFtdiChip(UInt16 vendorId, UInt16 productId, string description, byte[] serialNumber)
        {
            return Port.ProgrammFtdiChip(vendorId, productId, description, serialNumber);
        }

        internal bool CyclePort()
        {
            return Port.CyclePort();
        }

        protected override bool OpenInternal()
        {
            try
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Message, "OpenInternal (FtdiDriver).");
                }
                // A new FtdiPort is made on each open, replacing any earlier instance.
                Port = new FtdiPort();
                if (Port.Open(SerialNumber, LocationId))
                {
                    if (IsOpenForcedActive)
                    {
                        // After a successful cycle the port is closed and reopened: one attempt
                        // plus up to 20 retries 500 ms apart, so about 10 s of waiting before
                        // giving up.
                        if (Port.CyclePort())
                        {
                            Port.Close();
                            var retries = 0;
                            while (Port.Open(SerialNumber, LocationId) == false)
                            {
                                if (retries >= 20)
                                {
                                    return false;
                                }
                                retries++;
                                if (Logger.IsOn)
                                {
                                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Message, $"Trying to open the FTDI Port.");
                                }
                                Thread.Sleep(500);
                            }
                        }
                        else
                        {
                            // If the cycle fails, the open fails.
                            return false;
                        }
                    }

                    if (Logger.IsOn) { Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Message, $"OpenInternal -> Port opened."); }
                    // Settings are applied only after the final open; if they cannot be set,
                    // OpenInternal returns false.
                    if (Port.SetSettings(Settings))
                    {
                        if (Logger.IsOn) { Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Message, $"OpenInternal -> Settings set. FTDI Port is open."); }
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                if (Logger.IsOn)
                {
                    Logger.LogCatch(MethodInfo.GetCurrentMethod(), ex);
                }
                // On an exception the port is closed and cleared, so the next open starts from a
                // new FtdiPort.
                if (Port != null)
                {
                    Port.Close();
                    Port = null;
                }
                return false;
            }
        }

        protected override void CloseInternal()
        {
            // When no port exists nothing happens, so repeated calls only close and log once.
            if (Port != null)
            {
                Port.Close();
                Port = null;
                if (Logger.IsOn) { Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Information, "FTDI port closed."); }
            }
        }

        protected override void SendDataInternal(List<byte> data)
        {
            if ((Port != null) && (Port.IsOpen))
            {
                // The list is copied into an array for the write.
                Port.WriteData(data.ToArray());
            }
            else
            {
                // A send while closed raises an error event instead of throwing.
                FireErrorOccuredEvent(ErrorType.DriverClosed);
            }
        }

        protected override List<byte> ReadBuffer()
        {
            // Returns null when the port is not open or the driver reports an error, which ends
            // the receive loop; an error closes the port. An empty list when nothing was waiting.
            if ((Port != null) && (Port.IsOpen))
            {
                var buffer = Port.ReadData();
                if (buffer != null)
                {
                    return new List<byte>(buffer);
                }
                // CloseInternal sets Port to null, so every later call returns null at once until
                // the driver is opened again.
                CloseInternal();
            }
            return null;
        }
    }
}

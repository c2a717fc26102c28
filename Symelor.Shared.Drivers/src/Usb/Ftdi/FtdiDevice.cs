/*
 * Represents one FTDI USB device by serial number, location id, vendor and product ids and
 * description, and decides when two such records mean the same device. Equality combines base
 * equality with these fields, and the location id is skipped whenever either side has it at zero.
 * The device list comes from FtdiPort.GetFtdiDevices through the static GetAvailableDevices. The
 * two-argument constructor stores its flag on the driver, where FtdiDriver.OpenInternal reads it
 * to cycle and reopen the port.
 */
using System;
using System.Collections.Generic;

using Symelor.Shared.Common;
using Symelor.Shared.Diagnostics;

namespace Symelor.Shared.Drivers.Usb.Ftdi
{
    [Serializable]
    public class FtdiDevice : DeviceBase
    {
        #region Properties

        public string SerialNumber { get; set; }

        public UInt32 LocationId { get; set; }

        public UInt16 VendorId { get; set; }

        public UInt16 ProductId { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The serial number doubles as the display name, so Name is null or empty whenever
        /// SerialNumber is.
        /// </summary>
        public override string Name => SerialNumber;

        #endregion

        #region Constructor

        public FtdiDevice(FtdiDriver driver)
            : base(driver)
        {
        }

        public FtdiDevice(FtdiDriver driver, bool openForced)
            : base(driver)
        {
            // The flag lives on the driver, not the device, so it stays in effect for every later
            // open through this driver.
            driver.IsOpenForcedActive = openForced;
        }

        #endregion

        #region Operator

        public static bool operator ==(FtdiDevice left, FtdiDevice right)
        {
            // Static object.Equals handles two nulls or one null before it reaches the
            // Equals(object) override below.
            return Equals(left, right);
        }

        public static bool operator !=(FtdiDevice left, FtdiDevice right)
        {
            return !Equals(left, right);
        }

        #endregion

        public override string ToString()
        {
            // Ids print as fixed-width hex, e.g. VendorId 0x1234 gives "1234" and LocationId 0x1A2
            // gives "000001A2".
            return $"VendorId: {VendorId:X4}; ProductId: {ProductId:X4}; LocationId: {LocationId:X8}; SerialNo: {SerialNumber}; Description: {Description}";
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return Equals(obj as FtdiDevice);
        }

        public bool Equals(FtdiDevice other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // A zero location id counts as unknown, so a device with LocationId 0 equals one with
            // 0x21 when all other fields match.
            if ((LocationId == 0) || (other.LocationId == 0))
            {
                return base.Equals(other) && Equals(other.SerialNumber, SerialNumber) && other.VendorId == VendorId &&
                       other.ProductId == ProductId && Equals(other.Description, Description);
            }
            return base.Equals(other) && Equals(other.SerialNumber, SerialNumber) && other.LocationId == LocationId && other.VendorId == VendorId &&
                   other.ProductId == ProductId && Equals(other.Description, Description);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply-and-xor chain wrap on overflow instead of throwing.
            unchecked
            {
                var result = base.GetHashCode();
                // Null and empty strings both contribute 0, so they hash alike.
                result = (result * 397) ^ (string.IsNullOrEmpty(SerialNumber) ? 0 : SerialNumber.GetHashCode());
                result = (result * 397) ^ LocationId.GetHashCode();
                result = (result * 397) ^ VendorId.GetHashCode();
                result = (result * 397) ^ ProductId.GetHashCode();
                result = (result * 397) ^ (string.IsNullOrEmpty(Description) ? 0 : Description.GetHashCode());
                return result;
            }
        }

        internal static List<FtdiDevice> GetAvailableDevices(UInt16 vendorId, UInt16 productId, FtdiSettings ftdiSettings)
        {
            return FtdiPort.GetFtdiDevices(vendorId, productId, ftdiSettings);
        }
    }
}

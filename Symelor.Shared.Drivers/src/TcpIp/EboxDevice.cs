/*
 * A device identified by its lock serial number, which Name returns. Description and IsOnline are
 * freely settable. Equality and hashing combine DeviceBase equality with the serial number and the
 * description.
 */
#region using System
using System;
#endregion
#region using

#endregion

namespace Symelor.Shared.Drivers.TcpIp
{
    [Serializable]
    public class EboxDevice : DeviceBase
    {
        public string Description { get; set; }

        public override string Name
        {
            get { return LockSerialNumber; }
        }

        public string LockSerialNumber { get; private set; }

        public bool IsOnline { get; set; }

        public EboxDevice(IDriver driver, string lockSerialNumber) : base(driver)
        {
            Driver = driver;
            LockSerialNumber = lockSerialNumber;
        }

        /// <summary>
        /// Returns true without using the driver or changing any state.
        /// </summary>
        public bool Connect()
        {
            return true;
        }

        public static bool operator ==(EboxDevice left, EboxDevice right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(EboxDevice left, EboxDevice right)
        {
            return !Equals(left, right);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // A non-EboxDevice argument becomes null through the cast and compares unequal.
            return Equals(obj as EboxDevice);
        }

        public bool Equals(EboxDevice other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Description is part of equality and hashing, so changing it on a device stored in a
            // hash-based collection breaks the lookup.
            return base.Equals(other) &&
                   Equals(other.LockSerialNumber, LockSerialNumber) &&
                   Equals(other.Description, Description);
        }

        public override int GetHashCode()
        {
            // Combines the base hash, serial number and description with the 397 multiplier. A
            // null or empty string contributes 0.
            return ((base.GetHashCode() * 397) ^
                    (string.IsNullOrEmpty(LockSerialNumber) ? 0 : LockSerialNumber.GetHashCode())) * 397 ^
                   (string.IsNullOrEmpty(Description) ? 0 : Description.GetHashCode());
        }
    }
}

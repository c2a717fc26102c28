/*
 * Bluetooth settings for the JSON form; the numeric values are nullable, so an absent setting
 * stays null rather than 0, while bitmap-like settings are held as strings.
 */
using System;

namespace Symelor.Garlenor.FileHandler.Converter.Json.Domain.ActuatorFile
{
    internal class JsonBluetoothConfiguration
    {
        public ushort? bluetoothScanDuration { get; set; }
        public ushort? bluetoothMinimumScanDuration { get; set; }
        /// <summary>
        /// sbyte holds -128 to 127, so negative values fit.
        /// </summary>
        public sbyte? minimumRssiForFiltering { get; set; }

        public string optionalFilteringFlags { get; set; }

        public sbyte? txPowerLevel { get; set; }
        public string communicationTechnologyPriority { get; set; }

        public string bluetoothRoleBitmap { get; set; }

        public string rssiSelection { get; set; }
    }
}

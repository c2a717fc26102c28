using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.Kabafile.Domain
{
    /// <summary>
    /// Device Id Manager static class to handle Device Ids.
    /// Some classes are not allowed to use.
    /// </summary>
    public class DeviceIdManager
    {
        /// <summary>
        /// Generates the random elolegic device identifier.
        /// </summary>
        /// <returns>Elolegic Device Id</returns>
        public static DeviceId GenerateRandomElolegicDeviceId()
        {
            // A new Random is seeded from the clock's ticks on each call, so two calls within the
            // same tick return the same sequence and therefore the same id.
            Random rnd = new Random((int)(DateTime.Now.Ticks));
            // Next(0, 255) excludes 255, so the candidate byte ranges over 0 to 254.
            var deviceId = (DeviceId)(byte)rnd.Next(0, 255);
            // Draws repeat until the value is a defined DeviceId that is neither an Elostar id nor
            // forbidden; if no such value exists, the loop never ends.
            while (!Enum.IsDefined(typeof(DeviceId), deviceId) || _ElostarIds.Contains(deviceId) || _ForbiddenIds.Contains(deviceId))
            {
                deviceId = (DeviceId)(byte)rnd.Next(0, 255);
            }

            return deviceId;
        }
        /// <summary>
        /// Generates the random elostar device identifier.
        /// </summary>
        /// <returns>Elostar Device Id</returns>
        public static DeviceId GenerateRandomElostarDeviceId()
        {
            Random rnd = new Random((int)(DateTime.Now.Ticks));
            var deviceId = (DeviceId)(byte)rnd.Next(0, 255);
            // Only membership in the Elostar list is checked, because every entry in that list is
            // a named member of the enum.
            while (!_ElostarIds.Contains(deviceId))
            {
                deviceId = (DeviceId)(byte)rnd.Next(0, 255);
            }

            return deviceId;
        }

        /// <summary>
        /// Generates the random device identifier.
        /// Only Forbidden or not supported by the compiled DLL Ids are skipped
        /// </summary>
        /// <returns>Any other than forbidden or internal deviceId</returns>
        public static DeviceId GenerateRandomDeviceId()
        {
            Random rnd = new Random((int)(DateTime.Now.Ticks));
            var deviceId = (DeviceId)(byte)rnd.Next(0, 255);
            // The same loop as the Elegic case, except that Elostar ids are allowed here.
            while (!Enum.IsDefined(typeof(DeviceId), deviceId) || _ForbiddenIds.Contains(deviceId))
            {
                deviceId = (DeviceId)(byte)rnd.Next(0, 255);
            }

            return deviceId;
        }

        private static readonly List<DeviceId> _ElostarIds = new List<DeviceId>(new[]
        {
            DeviceId.Cylinder_Elostar_NT,
            DeviceId.Cylinder_Elostar_NT_New,
            DeviceId.Cylinder_Elostar_T,
            DeviceId.CLever_Elostar_NLine,
            DeviceId.CLever_Elostar_TLine
        });

        /// <summary>
        /// The zero value of DeviceId is always rejected by the generators that check this list.
        /// </summary>
        private static readonly List<DeviceId> _ForbiddenIds = new List<DeviceId>(new[] { default(DeviceId) });
    }
}

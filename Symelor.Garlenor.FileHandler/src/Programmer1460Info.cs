using System;

namespace Symelor.Garlenor.FileHandler
{
    /// <summary>
    /// Information about the 1460 Programmer.
    /// </summary>
    public static class Programmer1460Info
    {
        private static Version _Programmer1460FirmwareVersion;

        /// <summary>
        /// Get or set the firmware version of the connected programmer 1460. Set to
        /// <c>null</c> if no programmer is connected.
        /// </summary>
        public static Version Programmer1460FirmwareVersion
        {
            get
            {
                return _Programmer1460FirmwareVersion;
            }

            set
            {
                _Programmer1460FirmwareVersion = value;

                // With no programmer to limit them, every feature counts as supported. Null is
                // also the startup state.
                if (value == null)
                {
                    // No programmer is connected: It doesn't matter which features are suported
                    // by the programmer.
                    SupportedFeatures = SupportedProgrammerFeatures.All;
                    return;
                }

                SupportedFeatures = SupportedProgrammerFeatures.None;

                // Dedicated LEGIC advant settings need firmware above 1.24. For example 1.25 and
                // 2.0 get it, while 1.24 gets None.
                if (value.Major > 1 || (value.Major == 1 && value.Minor > 24))
                {
                    SupportedFeatures = SupportedProgrammerFeatures.DedicatedLegicAdvantSettings;
                }
            }
        }

        /// <summary>
        /// Get the supported programmer features based on the programmer's firmware version.
        /// </summary>
        public static SupportedProgrammerFeatures SupportedFeatures { get; private set; }

        static Programmer1460Info()
        {
            SupportedFeatures = SupportedProgrammerFeatures.All;
        }
    }
}

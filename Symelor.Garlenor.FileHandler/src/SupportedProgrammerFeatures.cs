using System;

namespace Symelor.Garlenor.FileHandler
{
    /// <summary>
    ///     Bit flags to configure which features the target programmer supports. Can be combined with the
    ///     bitwise-OR-operator (|).
    /// </summary>
    [Flags]
    public enum SupportedProgrammerFeatures
    {
        None = 0x0,
        DedicatedLegicAdvantSettings = 0x1,
        /// <summary>
        /// All sets all 16 low bits, so it also covers flags not declared yet.
        /// </summary>
        All = 0xFFFF,
    }
}

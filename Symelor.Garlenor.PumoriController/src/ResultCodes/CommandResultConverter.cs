/*
 * Folds the result enums of separate subsystems into one CommandResult code space. Each overload
 * passes its success value through as CommandResult.Successful. Any other value keeps only its low
 * byte and gets a tag in the upper 16 bits. Each overload uses a distinct tag, so equal byte
 * values from different subsystems still give different codes. The produced values have the same
 * CommandResult type that the ResultConverter tables are keyed on.
 */
using Symelor.Shared.Communication;

namespace Symelor.Garlenor.PumoriController.ResultCodes
{
    internal class CommandResultConverter
    {
        #region Operations

        internal static CommandResult Convert(FileSystemResult result)
        {
            // The shift binds tighter than the OR, so the tag becomes 0x1400 << 16 = 0x14000000
            // before the byte is merged. A FileSystemResult whose byte value is 0x05 therefore
            // becomes 0x14000005. The (byte) cast drops any bits above the low eight.
            return (result == FileSystemResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x1400 << 16);
        }

        internal static CommandResult Convert(ParameterResult result)
        {
            return (result == ParameterResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x1900 << 16);
        }

        internal static CommandResult Convert(ClockResult result)
        {
            return (result == ClockResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x2700 << 16);
        }

        internal static CommandResult Convert(TextResourcesResult result)
        {
            return (result == TextResourcesResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x1800 << 16);
        }

        internal static CommandResult Convert(ImageResourcesResult result)
        {
            return (result == ImageResourcesResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x1700 << 16);
        }

        internal static CommandResult Convert(FirmwareResult result)
        {
            return (result == FirmwareResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x2600 << 16);
        }

        internal static CommandResult Convert(FileOverviewResult result)
        {
            return (result == FileOverviewResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x1500 << 16);
        }

        internal static CommandResult Convert(SystemResetResult result)
        {
            // Success is tested on the byte value 0 instead of a named member, so any
            // SystemResetResult whose low byte is 0 maps to Successful.
            return ((byte)result == 0)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x2500 << 16);
        }

        internal static CommandResult Convert(RemoteActuatorResult result)
        {
            return (result == RemoteActuatorResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x2B00 << 16);
        }

        internal static CommandResult Convert(RemoteFirmwareUpdateResult result)
        {
            return (result == RemoteFirmwareUpdateResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x1000 << 16);
        }

        internal static CommandResult Convert(SecurityResult result)
        {
            return (result == SecurityResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x2800 << 16);
        }

        internal static CommandResult Convert(TunnelingResult result)
        {
            return (result == TunnelingResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0x0600 << 16);
        }

        internal static CommandResult Convert(ActuatorAccessResult result)
        {
            // 0xD000 << 16 sets the sign bit of the int, which gives the bit pattern 0xD0000000.
            // The OR and the cast keep that pattern, so a byte value of 0x03 yields 0xD0000003.
            return (result == ActuatorAccessResult.Successful)
                       ? CommandResult.Successful
                       : (CommandResult)((byte)result | 0xD000 << 16);
        }

        /// <summary>
        /// Unlike the other overloads, this one has no success branch. Every value, including 0,
        /// gets the 0xF000 tag, so 0 becomes 0xF0000000 and never CommandResult.Successful. It is
        /// also the only public overload in this class.
        /// </summary>
        public static CommandResult Convert(CommunicationResult result)
        {
            return (CommandResult)((byte)result | 0xF000 << 16);
        }

        #endregion
    }
}

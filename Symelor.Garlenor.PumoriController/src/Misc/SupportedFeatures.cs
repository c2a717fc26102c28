namespace Symelor.Garlenor.PumoriController.Misc
{
    static class SupportedFeatures
    {
        /// <summary>
        /// The feedback file is supported since programmer firmware version 1.35.
        /// </summary>
        /// <param name="programmerFirmwareVersion">The current programmer firmware version.</param>
        /// <returns>True if the programmer supports the feedback file, false otherwise.</returns>
        public static bool IsFeedbackFileSupported(this FirmwareVersion programmerFirmwareVersion)
        {
            if (programmerFirmwareVersion == null)
            {
                return false;
            }
            else
            {
                if (programmerFirmwareVersion.MajorVersion > 1 || (programmerFirmwareVersion.MajorVersion == 1 && programmerFirmwareVersion.MinorVersion > 34))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}

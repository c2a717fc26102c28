namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Defines the type of the firmware..
    /// </summary>
    public enum FirmwareType
    {
        /// <summary>
        /// Unknown firmware type.
        /// </summary>
        Undefined,

        /// <summary>
        /// Release version.
        /// </summary>
        Release,

        /// <summary>
        /// Test version.
        /// </summary>
        Test
    }
}

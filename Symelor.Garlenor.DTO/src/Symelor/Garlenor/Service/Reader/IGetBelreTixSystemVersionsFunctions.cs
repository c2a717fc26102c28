namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// The versions of the reader.
    /// </summary>
    public interface IGetBelreTixSystemVersionsFunctions
    {
        string BelreTixSoftwareVersion { get; }
        string HardwareVersion { get; }
        string BootloaderVersion { get; }
    }
}

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// The serial number of the reader.
    /// </summary>
    public interface IGetSerialNumberFunctions
    {
        uint GetSerialNumber();
    }
}

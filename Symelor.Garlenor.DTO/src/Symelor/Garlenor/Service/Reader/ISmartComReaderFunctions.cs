namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Marks the reader of a PD1364 programmer (SmartCom); its functions are those of the other
    /// reader interfaces it implements.
    /// </summary>
    public interface ISmartComReaderFunctions
    {
    }
}

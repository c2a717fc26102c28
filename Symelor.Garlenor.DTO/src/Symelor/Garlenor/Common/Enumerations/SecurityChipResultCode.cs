namespace Symelor.Garlenor.Common.Enumerations
{
    /// <summary>
    /// The answer of a security chip to a command.
    /// </summary>
    public enum SecurityChipResultCode
    {
        Ok,
        Error
    }
}

namespace Symelor.Garlenor.Common.Enumerations
{
    /// <summary>
    /// The kind of a security card.
    /// </summary>
    public enum SecurityCardType
    {
        Undefined,
        ScC1,
        ScC2
    }
}

namespace Symelor.Garlenor.Common.Enumerations
{
    /// <summary>
    /// The outcome of comparing two security cards.
    /// </summary>
    public enum CompareResult
    {
        Equal,
        Different
    }
}

namespace Symelor.Shared.Common.Extensions
{
    /// <summary>
    /// The numeric order matters only inside this library; the name, not the value, selects the
    /// embedded table.
    /// </summary>
    public enum StringEncoding
    {
        Iso8859_1 = 0,
        Iso8859_2,
        Iso8859_3,
        Iso8859_4,
        Iso8859_5,
        Iso8859_6,
        Iso8859_7,
        Iso8859_8,
        Iso8859_9,
        Iso8859_10,
        Iso8859_11,
        Iso8859_13,
        Iso8859_14,
        Iso8859_15,
        Iso8859_16
    }
}

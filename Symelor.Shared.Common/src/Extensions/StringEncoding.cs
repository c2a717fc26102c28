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
        Iso8859_16,

        // Code pages of the programmer firmware.
        CodePage437,
        CodePage737,
        CodePage775,
        CodePage850,
        CodePage852,
        CodePage857,
        CodePage860,
        CodePage861,
        CodePage862,
        CodePage863,
        CodePage865,
        CodePage1250,
        CodePage1251,
        CodePage1252,
        CodePage1257,

        // No one-byte tables: the byte[] readers decode these as Unicode text, the string
        // writers map only the characters their table holds (UTF8: U+0000..U+007F).
        UTF8,
        Unicode,
        Utf16BE,

        // Other names of the tables above.
        ISO_8859_1 = Iso8859_1,
        Latin1 = Iso8859_1,
        Latin2 = Iso8859_2,
        Latin3 = Iso8859_3,
        Latin4 = Iso8859_4,
        Cyrillic = Iso8859_5,
        Arabic = Iso8859_6,
        Greek = Iso8859_7,
        Hebrew = Iso8859_8,
        Turkish = Iso8859_9,
        Latin6 = Iso8859_10,
        Cyrillic1251 = CodePage1251,
        Latin1252 = CodePage1252,
        EuroLatin1252 = CodePage1252,

        // The programmer firmware's own Latin-1 based table (code page letter O).
        SchneiderLatin16one = Iso8859_1
    }
}

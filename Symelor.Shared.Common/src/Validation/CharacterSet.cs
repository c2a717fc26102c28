namespace Symelor.Shared.Common.Validation
{
    public enum CharacterSet
    {
        /// <summary>
        /// Contains characters from the entire Unicode character set
        /// </summary>
        All = 0,

        /// <summary>
        /// Contains only numeric digits (0, 1, 2, 3, 4, 5, 6, 7, 8, 9)
        /// </summary>
        Numeric = 1,

        /// <summary>
        /// Contains only the decimal digits (0, 1, 2, 3, 4, 5, 6, 7, 8, 9) and the upper case alphabetic characters A through Z.
        /// </summary>
        AZ09 = 2,

        /// <summary>
        /// Contains only the decimal digits (0, 1, 2, 3, 4, 5, 6, 7, 8, 9), both upper and lower case alphabetic characters, the special character [_] used internally by the MRTD, and the filler character [&lt;].
        /// </summary>
        AZaz09 = 3,

        /// <summary>
        /// Contains valid characters of Hexadecimal Digits (0, 1, 2, 3, 4, 5, 6, 7, 8, 9, A, B, C, D, E, F).
        /// </summary>
        Hex = 4,

        /// <summary>
        /// Set of allowed characters beyond AZ09, defined where validation uses it.
        /// </summary>
        AZ09SpecialCharacterSet = 5
    }
}

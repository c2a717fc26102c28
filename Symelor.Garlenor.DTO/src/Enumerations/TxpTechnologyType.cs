/*
 * Numbers the transponder technologies. Later names reuse earlier values as aliases, so turning a
 * value back into a name may give either alias.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Legic values 1 to 3 and Mifare values 4 to 7 form separate ranges.
    /// </summary>
    public enum TxpTechnologyType
    {
        Unknown = 0,

        LegicPrime = 1,
        LegicAdvant = 2,
        LegicCrossStandard = 3,

        MifareDesFire = 4,
        MifareClassic = 5,
        MifareUltraLight = 6,
        MifarePlus = 7,
        NotApplicable = Unknown,
        LegicPrimeMid = LegicPrime,
        LegicAdvantMid = LegicAdvant,
        LegicMid = LegicCrossStandard,
        MifareUltralight = MifareUltraLight,
        MifarePlus_SL1 = MifarePlus,
        /// <summary>
        /// MifarePlus_SL1 shares 7 with MifarePlus, but MifarePlus_SL3 has its own value 8, so the
        /// two levels stay distinct.
        /// </summary>
        MifarePlus_SL3 = 8,
        VertificalMemory = 9
    }
}

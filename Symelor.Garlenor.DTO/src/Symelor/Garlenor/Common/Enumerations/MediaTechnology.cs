namespace Symelor.Garlenor.Common.Enumerations
{
    /// <summary>
    /// The RF technology of a medium. No number is stored anywhere; the readers set members by name.
    /// The biometric layouts come first, in the order BiometricCbm switches on them, then the
    /// reader standards of the LEGIC modules and the older technologies.
    /// </summary>
    public enum MediaTechnology
    {
        Empty,
        Picopass,
        LegicAdvant,
        MifareDesFire,
        MifareClassic,
        Biometric,
        ProximityCard,
        Obsolete4,
        Obsolete5,
        Obsolete6,
        Testing,
        BiometricCBM,
        BiometricCBMPrime,
        BiometricCBMPrimeJava,
        Undefined,
        Legic,
        LegicMultiAppMedia,
        Legic1k,
        Legic4k,
        Legic65Byte,
        Legic4096,
        MIM256,
        Elostar,
        Dallas,
        Hitag1AB,
        Hitag1C,
        Hitag2,
        Ntag,
        MifareEvDual,
        MifareEv1,
        MifareEvDualMessage,
        Mixed,
        Iso14443A,
        Iso14443A1,
        Iso14443A2,
        Iso14443A_4,
        Iso14443A_A,
        Iso14443B,
        Iso14443B2,
        Iso14443B3,
        Iso14443B4,
        Iso15693,
        Iso15693Kasys
    }
}

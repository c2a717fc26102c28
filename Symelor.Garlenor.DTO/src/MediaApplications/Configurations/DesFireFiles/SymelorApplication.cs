namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.DesFireFiles
{
    /// <summary>
    /// Symelor Mifare Desfire-Terminal-Applications.
    /// Hinweise: AppID ist 24 bit lang, Symelor-AppIDs haben die Form: 1111 2222 2222 3333 3333 3333
    /// Da einige .NET-Components/Funktionen den HOB ignorieren, der von uns aber hinreichend gleich '1' gesetzt wird,
    /// erscheinen alle SYMELOR AppIDs hier mit der gesetzten 24. Bit-Position.
    /// </summary>
    public enum SymelorApplication : uint
    {
        /// <summary>
        /// All ids carry the 0x00F521 prefix; only the low byte differs.
        /// </summary>
        Access = 0x00F52100, // AppID für ATC+AFS-Applikationen
        Common = 0x00F52130, // AppID für Common-Applikationen
        Biometric = 0x00F52140, // BiometricAppId
        /// <summary>
        /// MasterA to MasterTSecundary are consecutive, 0x60 to 0x66.
        /// </summary>
        MasterA = 0x00F52160, // AppID für MasterA-Applikationen
        MasterB = 0x00F52161, // AppID für MasterB-Applikationen
        DealerCode = 0x00F52162, // AppID für den DealerCode
        Upgrade = 0x00F52163, // AppID für Upgrade-Applikationen
        MasterC = 0x00F52164, // AppID für MasterC-Applikationen
        MasterTPrimary = 0x00F52165, // AppID für den TMS-Marker der TPRIMARY-Karte
        MasterTSecundary = 0x00F52166 // AppID für den TMS-Marker der TSECUNDARY-Karte
    }
}

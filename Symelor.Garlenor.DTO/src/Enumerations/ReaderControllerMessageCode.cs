namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Every error is negative and zero means success; the trailing comment gives the absolute code
    /// and the PC reply code it roughly maps to.
    /// </summary>
    public enum ReaderControllerMessageCode
    {
        NoError = 0x00, //  0 - keine Fehler                                                                            - PcReplyCode.Returning

        /// <summary>
        /// Has no counterpart comment; reported when a data structure cannot be read.
        /// </summary>
        InvalidDataStructure = -1,

        /// <summary>
        /// Codes -2 to -10 concern configuration and transponder selection.
        /// </summary>
        CardConfigurationNotSaved = -2,                                                                               //  2 - keine gueltige Media konfiguration vorhanden              - PcReplyCode.InvalidTransponderConfiguration?
        NoReaderAvailable = -3,                                                                                       //  3 - ReaderController noch unkonfiguriert => ggf. Reset             - PcReplyCode.Error
        NoTransponderSelected = -4,                                                                                   //  4 - es ist kein Transponder vom TransponderManager selektiert      - PcReplyCode.NoTransponderPresent ?
        NoMasterMedia = -5,                                                                                           //  5 - MediaFunction increment/decrement counter gescheitert      - PcReplyCode.MadSectorNotFound
        InvalidFilePath = -6,                                                                                         //  6 - fehlendes oder falsches Filepath-Format für SymelorAG-Medien      - PcReplyCode.InvalidXmlFileName
        NotDefinedInCardConfiguration = -7,                                                                           //  7 - z.B. wird Desfire-BackupFile nicht in der Konfiguration gesucht    - PcMessageCode.InvalidTransponderConfiguration
        WrongTechnologyContext = -8,                                                                                  //  8 - z.B. MifareDesfire-Datei bei Prime-Karte                       - PcMessageCode.InvalidTransponderConfiguration ist da ein guter Ansatz
        NotImplemented = -9,                                                                                          //  9 - Code nicht implementiert bzw. per Flags gestopt                     - PcMessageCode.Error
        ReadError = -10,                                                                                             // 10 - Fehler beim Lesen                                                   - PcMessageCode.NotAvailable

        /// <summary>
        /// Codes -11 to -17 belong to launching.
        /// </summary>
        LaunchingTimeout = -11,                                                                                       // 11 - z.B. timeout bei Prime-Launching bzw. bei der Suche nach der LIMM - PcMessageCode.NotAvailable
        LaunchingAborted = -12,                                                                                      // 12 - Abbruch durch USchnittstellen-Rset oder Trennung vom Programmer   - PcMessageCode.AccessDenied
        InvalidLaunchingMedia = -13,                                                                                  // 13 - Es liegt kein von SymelorAG behandeltes Medium als Master vor    - PcMessageCode.DeviceTypeNotSupported
        /// <summary>
        /// LaunchDataAlreadySet, NoLaunchDataInReader and OtherLaunchdataInReader tell apart seal
        /// data that exists, is missing or does not match.
        /// </summary>
        LaunchDataAlreadySet = -14,                                                                                   // 14 - ist beim Launching Daten schon gesetzt                        - ErrorNoLaunchSealSet
        NoLaunchDataInReader = -15,                                                                                   // 15 - keine LaunchingDaten gefunden                                  - ErrorNoMedia
        OtherLaunchdataInReader = -16,                                                                                // 16 - Legic Prime: Falsche LaunchinRTC im Prime                    - ErrorOtherLaunchSealSet
        LaunchingMemoryFull = -17,                                                                                     // 17 - ReaderPlus/CE-Programmer Memory is Full Meldung

        /// <summary>
        /// Codes in the -20 range concern segment space, authorisation and transponder contact.
        /// </summary>
        SegmentSpaceNotAvailable = -20,  //(*Wird von Legic Prime Menge Specific verwendet, es fehlt.*) der genug freier Speicher für Anlage vorhanden ist. Falls Media kein Main Segment hat.   - PcMessageCode.InvalidTransponderConfiguration
        SegmentAuthorisationMissing = -21, // Reader fordert einen unzureichende Authorisierung für diese Segment Operation   
        SegmentCommunicationLost = -22,                                                                                // "21/211" - Probleme mit der Kommunikation zum Transponder (z.B. losgelöst) - PcMessageCode.TransponderNotPresent

        /// <summary>
        /// Codes in the -30 range concern writing segments; the gap down to -33 continues the same
        /// group.
        /// </summary>
        WrongSegmentAdressRange = -30,                                                                              //"30/111" - Das gewünschte Segment kann vom Reader nicht abgelegt werden (gchüztes Array dafür überschritten)
        WriteCommunicationLost = -31,                                                                                // 31 - Probleme mit der Kommunikation zur Media bei einer Schreiboperation: TransponderNotPresent
        SegmentUnknown = -32,

        /// <summary>
        /// SegmentAccessDenied and WrongSegmentType match the WriteState values AccessDenied and
        /// WrongSegmentType.
        /// </summary>
        SegmentAccessDenied = -33,
        WrongSegmentType = -34,

        /// <summary>
        /// Raised when a shared application id must not be searched on the card.
        /// </summary>
        MifareFileNotFound = -40,                                                                                     // 40 - wenn bei shared appID in Karte nicht gesucht werden darf           - PcMessageCode.InvalidTransponderConfiguration
        /// <summary>
        /// Catch-all for every .NET error not given its own code.
        /// </summary>
        DotNetException = -98                                                                                         // 98 - alle nicht spezifizierten .Net-Fehler                              - PcMessageCode.Error
    }
}

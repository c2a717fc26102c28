namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Each value other than Ok names a file the xml configuration lacks, for Mifare Classic or
    /// Desfire.
    /// </summary>
    public enum ConfigurationResult // Ergebnis bei der Konfiguration von Medien
    {
        Ok, // Konfiguration ist fehlerfrei.
        /// <summary>
        /// Classic and Desfire pairs are listed in the same order for each file kind.
        /// </summary>
        NoClassicCardLinkFile, // Karten-Link-Datei für Mifare Classic ist nicht im xml-File enthalten.
        NoDesfireCardLinkFile, // Karten-Link-Datei für Desfire ist nicht im xml-File enthalten.
        NoClassicActuatorStatusFile, // Datei für Beschluss bei Zutrittsereignis für Mifare Classic ist nicht im xml-File enthalten.
        NoDesfireActuatorStatusFile, // Datei für Beschluss bei Zutrittsereignis für Desfire ist nicht im xml-File enthalten.
        NoClassicIdentificationFile, // Identifikations-Datei für Mifare Classic ist nicht im xml-File enthalten.
        NoDesfireIdentificationFile, // Identifikations-Datei für Desfire ist nicht im xml-File enthalten.
        NoClassicFreeSelectionFile, // Freie Selektionsdatei für Mifare Classic ist nicht im xml-File enthalten.
        NoDesfireFreeSelectionFile, // Freie Selektionsdatei für Desfire ist nicht im xml-File enthalten.
    }
}

namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Selects the Mifare or Legic family for terminals.
    /// </summary>
    public enum TerminalTechnology // Phy06g, Phy07 und Phy08
    {
        Mifare, // Mifare Classic & Desfire
        Legic, // Legic prime & advant
    }
}

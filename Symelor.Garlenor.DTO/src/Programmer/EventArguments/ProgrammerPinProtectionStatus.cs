namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    /// <summary>
    /// Pin protection state of the programmer.
    /// </summary>
    public enum ProgrammerPinProtectionStatus
    {
        NotPinProtected,        // Metallkarte nicht vorhanden oder Programmer ist nicht pin-protected.
        PinProtectedLocked,     // Programmer pin-protected und aktuell gelockt.
        PinProtectedUnlocked,    // Programmer pin-protected und aktuell ge-pin-ted.
        NotProtected = NotPinProtected,
        ProtectedLocked = PinProtectedLocked,
        ProtectedUnlocked = PinProtectedUnlocked,
        EnteredCorrect = PinProtectedUnlocked
    }
}

namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Order matches the numeric codes given in the comments, 00 to 03.
    /// </summary>
    public enum LaunchingState
    {
        StartedLaunching,                       // 00, Start des Launchings vom Programmer.
        SuccessfullyFinishedLaunching,          // 01, Launching erfolgreich beendet.
        UnsuccessfullyFinishedLaunching,        // 02, Launching unsuccessful beendet, Programmer muss aus- und wieder eingesteckt werden.
        LaunchingMemoryFull,                     // 03, für CE-Programmer reserviert
        NoLaunchData,
        MasterTag = SuccessfullyFinishedLaunching,
        StandardTag = NoLaunchData,
        Start = StartedLaunching,
        Ok = SuccessfullyFinishedLaunching,
        SecurityError = UnsuccessfullyFinishedLaunching,
        MemoryFull = LaunchingMemoryFull,
        AdvantLaunchMemoryFull = LaunchingMemoryFull,
    }
}

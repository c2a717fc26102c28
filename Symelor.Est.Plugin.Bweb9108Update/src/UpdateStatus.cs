namespace Symelor.Est.Plugin.Bweb9108Update
{
    /// <summary>
    /// Stages reported while flashing, listed in the order the updating step names them; Failed
    /// ends an update that threw instead of Finished.
    /// </summary>
    public enum UpdateStatus
    {
        EreaseMemory,
        BlankCheck,
        ProgramMCU,
        VerifyDevice,
        SwitchToStandardMode,
        Finished,
        Failed
    }
}

namespace Symelor.Est.Plugin.ActuatorUpdate.Logic.ActuatorFirmware
{
    /// <summary>
    /// Where a firmware package stands. In the programmer's list, OnComputer marks a package that
    /// is still to be written and ToDelete one on the programmer that is to be deleted.
    /// </summary>
    public enum ActuatorFirmwareStatus
    {
        OnComputer,
        OnProgrammer,
        ToDelete
    }
}

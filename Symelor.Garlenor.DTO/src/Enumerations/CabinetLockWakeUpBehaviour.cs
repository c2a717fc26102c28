namespace Symelor.Garlenor.DTO.Enumerations
{
    /// <summary>
    /// Zero wakes the system by shorting the connection; one wakes it by presenting a medium.
    /// </summary>
    public enum CabinetLockWakeUpBehaviour : int
    {
        /// <summary>To wake up the system, the SERVICE connections are shorted (and jumpers are not bridged). </summary>
        Press = 0,
        /// <summary>To wake up the system, a media (Master, service card or standard medium) must be held in the antenna field.</summary>
        ObjectInField = 1
    }
}

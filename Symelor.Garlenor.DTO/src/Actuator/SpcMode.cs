/*
 * Flag set in which Disabled means no bit is set, and the two checks can be combined as 3.
 */
using System;

namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    [Flags]
    public enum SpcMode : byte
    {
        [PD1460Compatible] Disabled = 0,
        [PD1460Compatible] CheckExport = 1,
        [PD1460Compatible] CheckClock = 2,
    };
}

using System;

namespace Symelor.Garlenor.DTO.Actuator
{
    [Flags]
    [PD1460Compatible]
    public enum Signalisation : byte
    {
        [PD1460Compatible]
        LedEnabled = 0x01,
        [PD1460Compatible]
        BuzzerEnabled = 0x02,
        /// <summary>
        /// 0x08 is not used.
        /// </summary>
        [PD1460Compatible]
        AccessDeniedBuzzerEnabled = 0x04,
        /// <summary>
        /// office lock: during active period additional green led is switched on
        /// 
        /// only valid with time mode Office
        /// </summary>
        [PD1460Compatible]
        ExtendedOfficeSignalisationEnabled = 0x10,
    }
}

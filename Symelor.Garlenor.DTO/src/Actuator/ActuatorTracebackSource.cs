/*
 * Byte codes 0 to 11 for the source recorded with an actuator traceback entry. Transponder, KEY
 * and UserMediaClassicWithoutEncryption are aliases that share the values 3, 6 and 8, so turning
 * such a value back into a name may give either name.
 */
using System;

namespace Symelor.Garlenor.DTO.Actuator
{
    [Serializable]
    [PD1364Compatible]
    [PD1460Compatible]
    public enum ActuatorTracebackSource : byte
    {
        Unknown                          = 0,
        MasterA                          = 1,
        MasterB                          = 2,
        UserMedia                        = 3,
        Smodule                          = 4,
        Timer                            = 5,
        UserMediaWithCid                 = 6,
        MasterT                          = 7,
        UserMediaElostarWithoutSymelorCode  = 8,
        WirelessAida                     = 9,
        Transponder = UserMedia,
        KEY = UserMediaWithCid,
        UserMediaClassicWithoutEncryption = UserMediaElostarWithoutSymelorCode,
        Extern = 10,
        HardwareError = 11,
    }
}

/*
 * Organisation type codes counting up from 0 to 0x10 rather than taking one bit each. Combining
 * them with | therefore gives another member, for example SAM | IAM is XAM (3), so compare them
 * with ==.
 */
using System;

namespace Symelor.Garlenor.DTO.Enumerations
{
    [Flags]
    public enum OrganisationType
    {
        GAM = 0x00,
        SAM = 0x01,
        IAM = 0x02,
        XAM = 0x03,
        MIMData = 0x04,
        ATCData_AFSData = 0x05,
        MIMAccess = 0x06,
        ATCAccess_AFSAccess = 0x07,
        Unknown = 0x08,
        Private = 0x09,
        Public = 0x0A,
        VehicleToTerminal = 0x0B,
        AiM = 0x0C,
        AppMaster = 0x0D,
        AppStorageMain = 0x0E,
        MemberApplication = 0x0F,
        MemberApplicationMaster = 0x10
    }
}

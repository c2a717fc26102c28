/*
 * Byte codes for the programming master type; None, NotSet and Invalid all collapse onto Unknown
 * at 0xff, and the two dongle names reuse MasterA and MasterB.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum ProgrammingMasterType : byte
    {
        /// <summary>
        /// Unknown has no newer-protocol marker and is 0xff.
        /// </summary>
        [PD1460Compatible] MasterA = 0,
        [PD1460Compatible] MasterB = 1,
        Unknown = 0xff,
        [PD1460Compatible] EkomiDongle = MasterA,
        [PD1460Compatible] UsbDongle = MasterB,
        [PD1364Compatible] MasterMediaCaring = 2,
        None = Unknown,
        NotSet = Unknown,
        Invalid = Unknown
    }
}

/*
 * Byte codes for battery types. The values are not contiguous, and None at 0x00 and Unknown at
 * 0xff sit at the two ends of the byte range.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    public enum BatteryType : byte
    {
        [PD1460Compatible] None = 0x00, // disable measurement
        [PD1460Compatible] AA   = 0x03, // alkaline batteries
        [PD1460Compatible] AAA  = 0x04, // alkaline micro
        [PD1460Compatible] CR2  = 0x07,
        [PD1460Compatible] CR123A = 0x08,
        [PD1460Compatible] SL360 = 0x09,
        [PD1460Compatible] Unknown = 0xff // unknown
    }
}

/*
 * Byte codes 0 to 2 for the reader mode: impulse, bistable or stay.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1460Compatible]
    public enum ReaderMode : byte
    {
        [PD1460Compatible] Impulse = 0,
        [PD1460Compatible] Bistable = 1,
        [PD1460Compatible] Stay     = 2
    }
}

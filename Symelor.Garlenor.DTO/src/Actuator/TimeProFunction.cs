/*
 * Byte codes 0 to 4 for the TimePro function; all five members carry both the PD1364 and PD1460
 * markers.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum TimeProFunction : byte
    {
        [PD1364Compatible]
        [PD1460Compatible] Standard = 0,
        [PD1364Compatible]
        [PD1460Compatible] Office = 1,
        [PD1364Compatible]
        [PD1460Compatible] DayNight = 2,
        [PD1364Compatible]
        [PD1460Compatible] DayNightDrive = 3,
        [PD1364Compatible]
        [PD1460Compatible] OfficeIndividual = 4
    }
}

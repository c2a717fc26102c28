/*
 * Byte codes 0 to 3 that choose whether the card link check applies to the actuator and media,
 * either one, the media alone or the actuator alone.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    [PD1364Compatible]
    [PD1460Compatible]
    public enum CardLinkValidationMode : byte
    {
        [PD1364Compatible] [PD1460Compatible] ActuatorAndMedia = 0x00,
        [PD1364Compatible] [PD1460Compatible] ActuatorOrMedia = 0x01,
        [PD1364Compatible] [PD1460Compatible] Media = 0x02,
        [PD1364Compatible] [PD1460Compatible] Actuator = 0x03
    }
}

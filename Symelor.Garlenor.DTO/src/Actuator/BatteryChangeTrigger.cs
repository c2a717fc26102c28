/*
 * Byte codes 0 to 4 in declaration order, since no explicit values are given.
 */
namespace Symelor.Garlenor.DTO.Actuator
{
    public enum BatteryChangeTrigger : byte
    {
        Never,
        Media,
        Programmer,
        Airlink,
        Internal,
    }
}

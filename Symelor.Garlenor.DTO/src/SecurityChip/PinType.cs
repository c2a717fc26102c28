/*
 * Three PIN kinds valued 0 to 2. MC_NUMOF_PINTYPES is 3, the count of those before it.
 */
namespace Symelor.Garlenor.DTO.SecurityChip
{
    public enum PinType
    {
        MC_PUK,
        MC_MAINTENANCE_PIN,
        MC_ACCESS_PIN,
        MC_NUMOF_PINTYPES
    }
}

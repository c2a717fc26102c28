/*
 * Data structure kinds 0 to 2, where Legic aliases Segment and DesFire aliases DesFireFile.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum TxpDataStructureType
    {
        Segment,
        DesFireFile,
        Classic,
        DesFire = DesFireFile,
        Legic = Segment
    }
}

/*
 * Single-choice codes 0 to 5 selecting a terminal reader's HF mode, with LegicPrime first.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    public enum TerminalReaderHfMode
    {
        LegicPrime = 0X00,
        ISO15693 = 0X01,
        ISO14443A = 0X02,
        ISO14443B = 0X03,
        InsideSecure = 0X04,
        SonyFelicaSubset = 0X05
    }
}

/*
 * Three ways a terminal message is displayed, valued 0, 1 and 2.
 */
namespace Symelor.Garlenor.DTO.Terminal
{
    public enum DisplayMessageType
    {
        Static,
        Dynamic,
        FlashingAndAudiable
    }
}

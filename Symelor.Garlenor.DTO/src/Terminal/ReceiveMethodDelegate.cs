/*
 * Callback signature that takes one TerminalDataContainer and returns nothing.
 */
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.DTO.Terminal
{
    public delegate void ReceiveMethodDelegate(TerminalDataContainer data);
}

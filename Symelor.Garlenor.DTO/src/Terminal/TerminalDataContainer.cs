using System;

namespace Symelor.Garlenor.DTO.Terminal
{
    /// <summary>
    /// The data a terminal hands to a receive method.
    /// </summary>
    [Serializable]
    public class TerminalDataContainer
    {
    }
}

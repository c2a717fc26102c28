using System;

namespace Symelor.Garlenor.DTO.SecurityChip
{
    /// <summary>
    /// The master medium an encrypted site key is read for.
    /// </summary>
    [Serializable]
    public class MasterInfo
    {
    }
}

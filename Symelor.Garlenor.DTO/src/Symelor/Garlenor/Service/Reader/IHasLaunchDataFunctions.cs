using System.Collections.Generic;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Whether the reader holds launch data of a stamp.
    /// </summary>
    public interface IHasLaunchDataFunctions
    {
        bool HasLaunchData(List<byte> stamp);
        bool HasLaunchData(ContextBase context, List<byte> stamp);
    }
}

using System.Collections.Generic;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// The launch data the reader holds.
    /// </summary>
    public interface IGetLaunchDataFunctions
    {
        List<LaunchDataAnswer> GetLaunchData();
        List<LaunchDataAnswer> GetLaunchData(ContextBase context);
    }
}

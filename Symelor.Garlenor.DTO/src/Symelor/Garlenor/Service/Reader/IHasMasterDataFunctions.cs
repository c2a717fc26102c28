using System.Collections.Generic;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Whether the reader holds master data of a stamp.
    /// </summary>
    public interface IHasMasterDataFunctions
    {
        bool HasMasterData(List<byte> stamp);
        bool HasMasterData(ContextBase context, List<byte> stamp);
    }
}

using System.Collections.Generic;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// The master data the reader holds.
    /// </summary>
    public interface IGetMasterDataFunctions
    {
        List<MasterDataAnswer> GetMasterData();
        List<MasterDataAnswer> GetMasterData(ContextBase context);
    }
}

using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Adding master data to the reader.
    /// </summary>
    public interface IAddMasterDataFunctions
    {
        bool AddMasterData(ContextBase context, Media media);
        void AddMasterData(Media media);
    }
}

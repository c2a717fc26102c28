namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Deleting master data from the reader.
    /// </summary>
    public interface IDeleteAllMasterDataFunctions
    {
        void DeleteAllMasterData();
        void DeleteMasterData(int index);
    }
}

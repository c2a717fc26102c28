using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Deleting launch data from the reader.
    /// </summary>
    public interface IDeleteAllLaunchDataFunctions
    {
        void DeleteAllLaunchData();
        void DeleteLaunchData(int index);
        void DeleteLaunchData(ContextBase context, int index);
    }
}

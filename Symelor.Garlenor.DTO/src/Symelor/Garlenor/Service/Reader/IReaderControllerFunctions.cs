using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// The last error of the reader controller.
    /// </summary>
    public interface IReaderControllerFunctions
    {
        string GetLastError(ContextBase context, bool clearError);
    }
}

using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Whether a medium holds no segment.
    /// </summary>
    public interface IIsTransponderEmptyFunctions
    {
        bool IsTransponderEmpty(Media media);
    }
}

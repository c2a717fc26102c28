using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Formatting a medium.
    /// </summary>
    public interface IFormatFunctions
    {
        void Format(Media media);
    }
}

using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// The free space on a medium.
    /// </summary>
    public interface IGetFreeSpaceFunctions
    {
        int GetFreeSpace(Media media);
        int GetFreeSpace(ContextBase context, Media media);
    }
}

using System.Collections.Generic;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// The stamp of a segment of a medium.
    /// </summary>
    public interface IGetStampFunctions
    {
        List<byte> GetStamp(Media media);
        List<byte> GetStamp(Media media, int segmentNumber);
        List<byte> GetStamp(ContextBase context, Media media, int segmentNumber);
    }
}

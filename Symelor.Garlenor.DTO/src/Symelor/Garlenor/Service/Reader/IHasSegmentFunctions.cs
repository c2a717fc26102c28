using System.Collections.Generic;
using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Whether a medium holds a segment of a kind.
    /// </summary>
    public interface IHasSegmentFunctions
    {
        bool HasSegment<T>(Media media) where T : class;
        bool HasSegment<T>(ContextBase context, Media media) where T : class;
        bool HasSegment<T>(Media media, List<byte> stamp) where T : class;
    }
}

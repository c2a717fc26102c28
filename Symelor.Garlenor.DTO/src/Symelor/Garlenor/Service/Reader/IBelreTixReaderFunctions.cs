using System.Collections.Generic;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.MediaApplications.Configurations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// The LEGIC card configuration work of the reader.
    /// </summary>
    public interface IBelreTixReaderFunctions
    {
        Media GetMedia();
        /// <summary>
        /// Write-only. The parameterless SetLegicCardConfiguration comes after it in the list.
        /// </summary>
        LegicCardConfiguration LegicCardConfiguration { set; }
        LegicCardConfiguration ReadCardConfiguration(Media media);
        int SetLegicCardConfiguration();
        /// <summary>
        /// Same as the parameterless form, but takes a file path.
        /// </summary>
        int SetLegicCardConfiguration(string filePath);
        void WriteLegicCardConfiguration(Media media, LegicCardConfiguration configuration, List<byte> stamp);
        /// <summary>
        /// T must have a parameterless constructor. The second overload also takes a segment.
        /// </summary>
        bool Has<T>(Media media) where T : BaseSegmentType, new();
        bool Has<T>(Media media, BaseSegmentType segment) where T : BaseSegmentType, new();
    }
}

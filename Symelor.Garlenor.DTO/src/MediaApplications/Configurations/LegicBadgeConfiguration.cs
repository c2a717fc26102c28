/*
 * Holds a named list of segments for one badge layout. The default factories in
 * LegicCardConfiguration fill it with the same segment instances they add to the card's own list,
 * so a change made to a segment through either list shows in both.
 */
using System.Collections.Generic;

using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations
{
    /// <summary>
    /// Legic badge configuration class
    /// </summary>
    [System.Serializable]
    public class LegicBadgeConfiguration
    {
        private string _Name;

        private List<BaseSegmentType> _Segments;

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public List<BaseSegmentType> Segments
        {
            get
            {
                return _Segments;
            }
            set
            {
                _Segments = value;
            }
        }
    }
}

/*
 * One segment after a segment operation: the reported state, its number, type, function level and
 * organisation level. FunctionLevel here is an enum, whereas SegmentInfo uses an int.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.LegicAdvant2000.Enums;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class Segment
    {
        public SegmentState SegmentState { get; set; }

        public int SegmentNumber { get; set; }

        public DTO.Enumerations.LegicSegmentType SegmentType { get; set; }

        public DTO.Enumerations.FunctionLevel FunctionLevel { get; set; }

        public DTO.OrganisationLevel OrganisationLevel { get; set; }
    }
}


/*
 * Pairs a level number with a segment type and gives the number as display text.
 */
namespace Symelor.Garlenor.DTO.Enumerations
{
    #pragma warning disable 1591
    public class FunctionLevel
    {
        public int Number { get; set; }
        /// <summary>
        /// Zero shows as an empty string; any other value, such as 3, shows as "3".
        /// </summary>
        public string NumberDisplayString { get { return Number != 0 ? Number.ToString() : string.Empty; } }
        public LegicSegmentType SegmentType { get; set; }
    }
    #pragma warning restore 1591
}

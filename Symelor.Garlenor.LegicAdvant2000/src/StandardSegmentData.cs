/*
 * Search settings for a standard segment: a stamp length, a search string length and the search
 * bytes.
 */
using System.Collections.Generic;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class StandardSegmentData
    {
        public int StampLengthPrime { get; set; }

        public int SearchStringLength { get; set; }

        public List<byte> SearchStringList { get; set; }

        public StandardSegmentData()
        {
            // The list starts empty rather than null, and its count is not tied to
            // SearchStringLength.
            SearchStringList = new List<byte>();
        }
    }
}

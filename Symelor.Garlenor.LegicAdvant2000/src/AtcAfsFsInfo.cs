/*
 * Filesystem info that adds an issuer byte array and a week-and-year creation date to the shared
 * FsInfo fields.
 */
using Symelor.Garlenor.Common.Timing;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class AtcAfsFsInfo : FsInfo
    {
        public byte[] Issuer { get; set; }

        public WeekYear CreationDate { get; set; }
    }
}

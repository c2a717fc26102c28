/*
 * Filesystem info that adds a one-byte manufacturer code to the shared FsInfo fields.
 */
using System;

namespace Symelor.Garlenor.LegicAdvant2000
{
    public class LegicPrimeMimFsInfo : FsInfo
    {
        public Byte ManufacturerCode { get; set; }
    }
}

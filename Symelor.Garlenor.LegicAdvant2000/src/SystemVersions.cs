/*
 * The software, hardware and bootloader versions as BcdNumber values, each printable as a dotted
 * string.
 */
namespace Symelor.Garlenor.LegicAdvant2000
{
    public class SystemVersions
    {
        public BcdNumber SoftwareVersion { get; set; }
        public BcdNumber HardwareVersion { get; set; }
        public BcdNumber BootloaderVersion { get; set; }
    }
}

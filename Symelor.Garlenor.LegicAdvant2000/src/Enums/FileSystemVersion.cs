/*
 * Byte codes for file system versions, where Undefined shares 0x00 with MIM_AM_IM.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum FileSystemVersion : byte
{
  MIM_AM_IM = 0x00,
  Version1 = 0x01,
  Reserved = 0x02,
  MIM_IMS = 0x11,
  ATC = 0x20,
  ATC_AFS = 0x21,
  Undefined = MIM_AM_IM,
}

/*
 * Info request selectors, where SegmentInfo, SegmentInformation and Basic_FD all equal SInfo
 * (0x03).
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum InfoType : byte
{
  TxpInfo = 0x01,
  FsInfo = 0x02,
  SInfo = 0x03,
  FsInformation = FsInfo,
  SegmentInfo = SInfo,
  SegmentInformation = SInfo,
  Basic_FD = SInfo,
}

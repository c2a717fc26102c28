/*
 * Byte results for starting a download, where 0x01, 0x02 and 0x22 are specific to this step and
 * the codes from 0x40 up match DataSwdlState's names and values.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum StartSwdlState : byte
{
  Ok = 0x00,
  NotInSuperuserMode = 0x01,
  DownloadError = 0x02,
  InvalidParameter = 0x22,
  CommunicationLost = 0x40,
  UnknownSegmentType = 0x50,
  CorruptMedia = 0x51,
  CorruptSegment = 0x52,
  AuthorisationMissing = 0x61,
  WrongSegmentType = 0x68,
  SegmentNotFound = 0x70,
}

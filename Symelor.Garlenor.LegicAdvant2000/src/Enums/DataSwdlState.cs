/*
 * Byte-backed results for a download data step, where DownloadFinished is 0xFF and is a separate
 * value from Ok at 0x00.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum DataSwdlState : byte
{
  Ok = 0x00,
  Error = 0x01,
  CommunicationLost = 0x40,
  UnknownSegmentType = 0x50,
  CorruptMedia = 0x51,
  CorruptSegment = 0x52,
  AuthorisationMissing = 0x61,
  WrongSegmentType = 0x68,
  SegmentNotFound = 0x70,
  DownloadFinished = 0xFF,
}

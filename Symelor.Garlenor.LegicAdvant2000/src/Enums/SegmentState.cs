/*
 * Segment result bytes, where Okay, OkReadEnabled and Valid all equal Ok, so a switch cannot list
 * them as separate cases.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum SegmentState : byte
{
  Ok = 0x00,
  OkReadOnly = 0x01,
  WrongParameter = 0x02,
  CommunicationLost = 0x40,
  UnknownSegmentType = 0x50,
  CorruptMedia = 0x51,
  CorruptSegment = 0x52,
  AuthorisationMissing = 0x61,
  WrongSegmentType = 0x68,
  SegmentNotFound = 0x70,
  Okay = Ok,
  OkReadEnabled = Ok,
  Valid = Ok,
}

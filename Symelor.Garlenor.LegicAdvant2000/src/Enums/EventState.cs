/*
 * Byte-backed event codes for the outcomes of adding, deleting and checking launch data, numbered
 * one after another from 0x00 to 0x09.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum EventState : byte
{
  Ok = 0x00,
  LaunchMemoryFull = 0x01,
  LaunchDataAdded = 0x02,
  AddLaunchDataError = 0x03,
  NoIdentLaunchData = 0x04,
  LaunchDataDeleted = 0x05,
  DelLaunchDataError = 0x06,
  LaunchDataInSM = 0x07,
  InvalidLaunchData = 0x08,
  InvalidDataWithParameterAdded = 0x09,
}

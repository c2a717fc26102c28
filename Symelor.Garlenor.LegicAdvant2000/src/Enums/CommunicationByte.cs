namespace Symelor.Garlenor.LegicAdvant2000.Enums;

/// <summary>
/// Command codes of the SM that are sent through this enum; the reply echoes the code in byte 0.
/// </summary>
public enum CommunicationByte : byte
{
  SMDT_Byte_SELECT_USER_KEY = 0xB4,
}

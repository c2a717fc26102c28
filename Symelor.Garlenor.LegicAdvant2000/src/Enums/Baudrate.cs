/*
 * Baud rate selector bytes 0x00–0x04, where Baud115200 is an alias of Bps115200.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum Baudrate : byte
{
  Bps9600 = 0x00,
  Bps19200 = 0x01,
  Bps38400 = 0x02,
  Bps57600 = 0x03,
  Bps115200 = 0x04,
  Baud115200 = Bps115200,
}

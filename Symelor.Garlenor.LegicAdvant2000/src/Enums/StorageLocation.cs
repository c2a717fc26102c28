/*
 * Int-backed enum with the implicit values 0 and 1, unlike the byte-backed enums.
 */
namespace Symelor.Garlenor.LegicAdvant2000.Enums;

public enum StorageLocation
{
  TemporaryStorage,
  PermanentStorage,
}

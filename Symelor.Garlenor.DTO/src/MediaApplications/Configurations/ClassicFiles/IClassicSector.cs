/*
 * One Mifare Classic sector: its number, key A, access conditions and key B, with the last three
 * held as mutable byte lists.
 */
using System.Collections.Generic;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    public interface IClassicSector
    {
        byte SectorNumber { get; set; }
        List<byte> KeyA { get; set; }
        List<byte> AccessConditions { get; set; }
        List<byte> KeyB { get; set; }
    }
}

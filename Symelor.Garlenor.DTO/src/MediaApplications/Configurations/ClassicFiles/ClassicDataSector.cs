/*
 * Holds the raw parts of one classic data sector: its number, both keys, the access conditions and
 * the data bytes. Every list stays null until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    [Serializable]
    public class ClassicDataSector : IClassicSector
    {
        public byte SectorNumber { get; set; }

        public List<byte> KeyA { get; set; }

        public List<byte> AccessConditions { get; set; }

        public List<byte> KeyB { get; set; }

        public List<byte> Data { get; set; }

        public ClassicDataSector()
        {
        }
    }
}

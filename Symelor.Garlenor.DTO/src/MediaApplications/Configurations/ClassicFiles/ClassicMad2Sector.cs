/*
 * Holds the decoded second MAD sector: info and CRC bytes, an AID list keyed by int, both keys and
 * the access conditions. Unlike the first MAD sector, it has no version or flag fields.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.MediaApplications;
namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    [Serializable]
    public class ClassicMad2Sector : IClassicSector
    {
        /// <summary>
        /// Block numbers 0x40 to 0x43 are 64 to 67; at four blocks per sector, that is sector 16.
        /// </summary>
        public const byte Mad2Part1BlockNumber = 0x40;
        public const byte Mad2Part2BlockNumber = 0x41;
        public const byte Mad2Part3BlockNumber = 0x42;
        public const byte Mad2TrailerBlockNumber = 0x43;

        public const byte MaxNumberOfBlocks = 4;

        /// <summary>
        /// Sectors 17 to 39 give 23 AID positions.
        /// </summary>
        public const byte FirstAidSectorNumber = 17;
        public const byte LastAidSectorNumber = 39;

        public byte SectorNumber { get; set; }

        public byte MadInfo { get; set; }

        public byte MadCrc { get; set; }

        public Dictionary<int, UInt16> AidList { get; set; }

        public List<byte> KeyA { get; set; }

        public List<byte> AccessConditions { get; set; }

        public List<byte> KeyB { get; set; }


        public ClassicMad2Sector()
        {

        }
    }
}

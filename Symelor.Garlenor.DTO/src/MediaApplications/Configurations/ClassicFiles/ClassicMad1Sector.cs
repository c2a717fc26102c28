/*
 * Holds the decoded first MAD sector of a classic card: availability and multi-application flags,
 * the version, info and CRC bytes, an AID list keyed by int, both keys and the access conditions.
 */
using System;
using System.Collections.Generic;
using Symelor.Shared.Common;
using Symelor.Garlenor.DTO.MediaApplications;

namespace Symelor.Garlenor.DTO.MediaApplications.Configurations.ClassicFiles
{
    [Serializable]
    public class ClassicMad1Sector : IClassicSector
    {
        /// <summary>
        /// Block numbers 0 to 3 are the four blocks of this sector, with the last one as the
        /// trailer.
        /// </summary>
        public const byte Mad1ManufacturerBlockNumber = 0x00;
        public const byte Mad1Part1BlockNumber = 0x01;
        public const byte Mad1Part2BlockNumber = 0x02;
        public const byte Mad1TrailerBlockNumber = 0x03;

        public const byte MaxNumberOfBlocks = 4;

        /// <summary>
        /// The AID range spans sectors 1 to 15, which gives fifteen positions.
        /// </summary>
        public const byte FirstAidSectorNumber = 1;
        public const byte LastAidSectorNumber = 15;

        public byte SectorNumber { get; set; }

        public bool IsMadvbailable { get; set; }

        public bool IsMultiApplicationCard { get; set; }

        public byte MadVersion { get; set; }

        public byte MadInfo { get; set; }

        public byte MadCrc { get; set; }

        public Dictionary<int, UInt16> AidList { get; set; }

        public List<byte> KeyA { get; set; }

        public List<byte> AccessConditions { get; set; }

        public List<byte> KeyB { get; set; }


        public ClassicMad1Sector()
        {

        }
    }
}

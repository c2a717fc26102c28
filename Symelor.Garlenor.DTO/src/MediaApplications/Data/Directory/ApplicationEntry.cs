/*
 * Serializable data holder for one directory entry: its sector number, application ID and two
 * sector flags.
 */
using System;

namespace Symelor.Garlenor.DTO.MediaApplications.Data.Directory
{
    [Serializable]
    public class ApplicationEntry
    {
        public int SectorNumber { get; set; }
        public string ApplicationId { get; set; }
        public bool SectorIsEmpty { get; set; }
        public bool HasCustomKey { get; set; }
    }
}

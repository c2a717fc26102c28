/*
 * Describes one programmer file by its timestamp, size, name, folder, bytes and download position.
 * It is serializable so that it can be stored inside ActuatorFirmwareInfo.
 */
using System;


namespace Symelor.Garlenor.PumoriController.Misc
{
    [Serializable]
    public class ProgrammerFileInfo
    {
        public DateTime Modified { get; set; }
        public uint FileSize { get; set; }
        public string FileName { get; set; }
        public string FolderName { get; set; }
        public byte[] Data { get; set; }


        /// <summary>
        /// Read by ProgrammerFileInfoComparer for the PrepareForDownload sort, where 0 marks a file
        /// with no assigned position.
        /// </summary>
        public int DownloadOrder { get; set; }


        public override string ToString()
        {
            return string.Format("{0} - {1} - Download Order: {2}", FolderName, FileName, DownloadOrder);
        }
    }
}

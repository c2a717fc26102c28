using System;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem
{
    /// <summary>
    /// Defines directory entry type.
    /// </summary>
    [Flags]
    internal enum FileOrDirectoryFlags : byte
    {
        /// <summary>
        /// Write access for this file is denied.
        /// </summary>
        ReadOnly        = 0x01,

        /// <summary>
        /// File is hidden.
        /// </summary>
        Hidden          = 0x02,

        /// <summary>
        /// File is a system file.
        /// </summary>
        System          = 0x04,

        /// <summary>
        /// Entry is the volume label of the actuator.
        /// </summary>
        Volume          = 0x08,

        /// <summary>
        /// Entry is a sub directory.
        /// </summary>
        Directory       = 0x10,

        /// <summary>
        /// Archive flag set.
        /// </summary>
        Archive         = 0x20,
    }
}

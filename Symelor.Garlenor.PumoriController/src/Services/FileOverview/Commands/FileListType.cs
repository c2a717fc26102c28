using System;

namespace Symelor.Garlenor.PumoriController.Services.FileOverview.Commands
{
    /// <summary>
    /// Defines the type of file system list.
    /// </summary>
    [Flags]
    public enum FileListType : byte
    {
        None            = 0x00,

        /// <summary>
        /// Flags can be combined. Configurations | Feedbacks is 0x05.
        /// </summary>
        Configurations  = 0x01,
        TraceBacks      = 0x02,
        Feedbacks       = 0x04,
    }
}

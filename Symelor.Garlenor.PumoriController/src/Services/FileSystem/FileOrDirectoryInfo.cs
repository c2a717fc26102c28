/*
 * Decodes one directory entry from a raw reply payload at fixed offsets. Flags are at byte 4, a
 * big-endian modification time in seconds at bytes 5–8, the big-endian size at bytes 9–12, and a
 * zero-terminated name from byte 13. It also records whether the entry is a directory other than
 * the "." and ".." links.
 */
using System;

using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;

namespace Symelor.Garlenor.PumoriController.Services.FileSystem
{
    [Serializable]
    internal class FileOrDirectoryInfo
    {
        #region Properties

        internal FileOrDirectoryFlags Flags { get; private set; }

        internal TimeStamp Modified { get; private set; }

        internal uint FileSize { get; private set; }

        internal string Name { get; private set; }

        internal bool IsRealDirectory { get; private set; }

        #endregion

        #region Constructors

        internal FileOrDirectoryInfo(byte[] byteArray)
        {
            Flags = (FileOrDirectoryFlags)byteArray[4];

            int i = 5;

            uint modified = byteArray.ToUInt32BigEndian(ref i);
            // Clamped so that a raw value above TimeStamp.MaxSeconds becomes the largest
            // representable time.
            Modified = new TimeStamp(Math.Min(TimeStamp.MaxSeconds, modified));

            FileSize = byteArray.ToUInt32BigEndian(ref i);

            Name = byteArray.ToAsciiStringZeroTerminated(ServiceManager.Instance.ActiveStringEncoding, ref i);

            // An entry named "." or ".." yields false even when the directory flag is set.
            IsRealDirectory = (Flags & FileOrDirectoryFlags.Directory) != 0 && Name != "." && Name != "..";
        }

        #endregion

        #region Overridden methods

        public override string ToString()
        {
            if ((Flags & FileOrDirectoryFlags.Directory) != 0)
                return $"Directory Name='{Name}'; Modified={Modified.RepresentedDateTime}; Flags={Flags.ToString()}";
            else
                return $"File Name='{Name}'; Modified={Modified.RepresentedDateTime}; Flags={Flags.ToString()}";
        }

        #endregion
    }
}

using Symelor.Garlenor.Kabafile;
using System;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// Provides data for File events.
    /// </summary>
    public class FileProgressEventArgs : EventArgs
    {
        #region Flags

        private int _CurrentFileNb;
        private int _TotalFileNb;
        private int _Progress;
        private PDFileInfo _FileInfo;
        private FileBase _FileData;

        #endregion

        #region Properties

        /// <summary>
        /// Name of current file which progress is given.
        /// </summary>
        public string CurrentFileName
        {
            get
            {
                // Never null, because the five-argument constructor replaces a null file info with
                // a placeholder.
                return _FileInfo.LogicalName;
            }
        }

        /// <summary>
        /// The file that was processed. This property does not shit the cross application domain barrier of SmartCom.COM.
        /// </summary>
        public FileBase FileData
        {
            get
            {
                // Null when the four-argument constructor was used.
                return _FileData;
            }
        }

        /// <summary>
        /// The file info of the processed file
        /// </summary>
        public PDFileInfo FileInfo
        {
            get
            {
                return _FileInfo;
            }
        }

        /// <summary>
        /// Current file index.
        /// </summary>
        public int CurrentFileNb
        {
            get
            {
                return _CurrentFileNb;
            }
        }

        /// <summary>
        /// Total number of files.
        /// </summary>
        public int TotalFileNb
        {
            get
            {
                return _TotalFileNb;
            }
        }

        /// <summary>
        /// Actual progress in %.
        /// </summary>
        public int Progress
        {
            get
            {
                // Passed through unchecked; the expected range is 0 to 100 percent.
                return _Progress;
            }
        }
        #endregion

        #region Constructors and destructors

        // I1109 
        public FileProgressEventArgs(PDFileInfo fileInfo, int currentFileNb, int totalFileNb, int progress)
            : this(fileInfo, currentFileNb, totalFileNb, progress, null)
        {
            // These assignments repeat what the chained constructor already did; a null
            // fileInfo keeps the placeholder set there.
            _FileInfo = fileInfo ?? _FileInfo;
            _CurrentFileNb = currentFileNb;
            _TotalFileNb = totalFileNb;
            _Progress = progress;
        }

        /// <summary>
        /// Initializes a new instance of the FileProgressEventArgs class.
        /// </summary>
        public FileProgressEventArgs(PDFileInfo fileInfo, int currentFileNb, int totalFileNb, int progress, FileBase fileData)
        {
            _FileInfo = fileInfo;
            _CurrentFileNb = currentFileNb;
            _TotalFileNb = totalFileNb;
            _Progress = progress;
            _FileData = fileData;
            // A null file info becomes an "unkown" placeholder of unknown type, so CurrentFileName
            // returns a name instead of throwing.
            if (_FileInfo == null)
            {
                _FileInfo = new PDFileInfo("unkown", Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_UNKOWN, "");
            }
        }
        #endregion
    }
}

/*
 * Serializable record of one launch-data entry. It holds position, validity, transponder type,
 * write-exception window settings, raw bytes, zone, and delete and active flags. Every property is
 * a plain settable auto-property with no checks.
 */
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.DTO.MediaApplications.Configurations.LegicSegments;
using System;
using System.Collections.Generic;

namespace Symelor.Garlenor.DTO
{
    [Serializable]
    public class LaunchDataAnswer
    {
        #region Properties

        public Int32 Position { get; set; }
        public bool IsLaunchDataValid { get; set; }
        public TxpType TxpType { get; set; }
        public UInt16 WriteExceptionLength { get; set; }
        public UInt16 DataWriteExceptionStart { get; set; }
        public UInt16 WriteExceptionStart { get; set; }
        public bool UseWriteExceptionShadow { get; set; }
        public WriteExceptionMode WriteExceptionMode { get; set; }
        /// <summary>
        /// The byte list is held by reference without length checks.
        /// </summary>
        public List<byte> LaunchData { get; set; }
        public bool IsToDelete { get; set; }
        public bool IsTheActiveLaunchData { get; set; }
        public MasterTokenZone Zone { get; set; }

        #endregion
    }
}

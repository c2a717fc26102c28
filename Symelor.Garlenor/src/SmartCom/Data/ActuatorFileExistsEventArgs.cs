using System;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.SmartCom.Drivers;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Data
{
    /// <summary>
    /// Provides data about a file that already exists for an actuator
    /// </summary>
    public class ActuatorFileExistsEventArgs
    {
        #region Flags

        /// <summary>
        /// Set only by the internal constructor; the event args are read-only to consumers.
        /// </summary>
        private ActuatorName _FileName;
        private enumFILETYPE _FileType;
        private string _Keyplan;

        #endregion

        #region Properties

        /// <summary>
        /// Name of the file
        /// </summary>
        public ActuatorName FileName
        {
            get
            {
                return _FileName;
            }
        }

        /// <summary>
        /// Type of the file
        /// </summary>
        public enumFILETYPE FileType
        {
            get
            {
                return _FileType;
            }
        }

        /// <summary>
        /// Keyplan of the Actuator the file concerns
        /// </summary>
        public string Keyplan
        {
            get
            {
                return _Keyplan;
            }
        }

        #endregion

        #region Constructors and destructors
        internal ActuatorFileExistsEventArgs(string fileName, enumFILETYPE fileType, string keyplan)
        {
            // The raw file name string is wrapped into an ActuatorName once, at construction.
            _FileName = new ActuatorName(fileName);
            _FileType = fileType;
            // Keyplan is stored as given, so it may be null if the caller passes null.
            _Keyplan = keyplan;
        }

        #endregion
    }
}

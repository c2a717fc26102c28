/*
 * Describes a version mismatch with the device. It holds the actual firmware version text against
 * the allowed minimal and maximal versions, and optionally the actual and needed protocol
 * versions.
 */
using System;

using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Update;

namespace Symelor.Garlenor.SmartCom
{
    public class ProtocolConflictEventArgs : EventArgs
    {
        private string _RequiredVersion;
        private string _ActualVersion;
        private string _Message;
        public string RequiredVersion => _RequiredVersion;
        public string ActualVersion => _ActualVersion;
        public string MaximalVersion => _MaximalVersion;

        public string RequiredProtocolVersion => _RequiredProtocolVersion;
        public string ActualProtocolVersion => _ActualProtocolVersion;
        public string Message => _Message;

        private string _MaximalVersion = "";
        private string _ActualProtocolVersion = "";
        private string _RequiredProtocolVersion = "";

        internal ProtocolConflictEventArgs(string actualVersion)
        {
            this._ActualVersion = actualVersion;
            // Required and maximal versions always come from PdFirmwareVersion, whichever
            // constructor is used.
            this._RequiredVersion = PdFirmwareVersion.MinimalVersion.ToString();
            this._MaximalVersion = PdFirmwareVersion.MaximalVersion.ToString();
            _Message = "";
        }
        /// <summary>
        /// Chains to the string overload with "?", so ActualVersion reads "?" when only protocol
        /// versions are known.
        /// </summary>
        internal ProtocolConflictEventArgs(float actualProtocolVersion, float neededProtocolVersion)
            : this("?")
        {
            // float.ToString uses the current culture, so 1.5 can become "1,5".
            _ActualProtocolVersion = actualProtocolVersion.ToString();
            _RequiredProtocolVersion = neededProtocolVersion.ToString();
            _Message = "";
        }
        internal ProtocolConflictEventArgs(bool missingLicence)
            : this(0, 0)
        {
            _Message = "";
        }

    }
}

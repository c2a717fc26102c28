using System;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Common.Timing;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// C#-Object for the 'Apple Wallet' configuration of the Actuator 
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    public class ActuatorAppleWallet
    {
        /// <summary>
        /// Becomes true when the Walle has been activated; false otherwise
        /// </summary>
        private byte _AppleWalletActivated;

        /// <summary>
        /// Secure Element Flock User Interaction Configuration
        /// </summary>
        private byte _UserInteraction;

        /// <summary>
        /// Terminal Type of security element
        /// </summary>
        private byte _TerminalType;

        /// <summary>
        /// Terminal protocol subtype of security element
        /// </summary>
        private byte _TerminalSubType;

        /// <summary>
        /// Array of api terminal capabilities identifier
        /// </summary>
        private byte[] _TerminalCapabilitiesIdentifier;

        /// <summary>
        /// Key number of the privacy key used
        /// </summary>
        private byte _PrivacyKeyNumber;

        /// <summary>
        /// Key number of the authentication key used
        /// </summary>
        private byte _AuthenticationKeyNumber;

        /// <summary>
        /// Application ID of the authentication file
        /// </summary>
        private uint _ApplicationId;

        /// <summary>
        /// File ID of the authentication file
        /// </summary>
        private byte _FileId;

        /// <summary>
        /// CID Type Index of the authentication file
        /// </summary>
        private byte _CidTypeIndex;

        /// <summary>
        /// CID Offset of the authentication file
        /// </summary>
        private ushort _CidOffset;

        /// <summary>
        /// CID Length of the authentication file
        /// </summary>
        private byte _CidLength;


        /// <summary>
        /// Accessor for the AppleWalletActivated
        /// </summary>
        /// <value>True when actived; false otherwise</value>
        [PD1460Compatible]
        public byte AppleWalletActivated
        {
            // Stored as a byte rather than a bool, so values other than 0 and 1 are possible; no
            // check limits it.
            get { return _AppleWalletActivated; }
            set { _AppleWalletActivated = value; }
        }

        /// <summary>
        /// Accessor for the UserInteraction
        /// </summary>
        /// <value>Secure Element Flock User Interaction Configuration</value>
        [PD1460Compatible]
        public byte UserInteraction
        {
            get { return _UserInteraction; }
            set { _UserInteraction = value; }
        }

        /// <summary>
        /// Accessor for the TerminalType
        /// </summary>
        /// <value>Terminal Type of security element</value>
        [PD1460Compatible]
        public byte TerminalType
        {
            get { return _TerminalType; }
            set { _TerminalType = value; }
        }

        /// <summary>
        /// Accessor for the TerminalSubType
        /// </summary>
        /// <value>Terminal protocol subtype of security element</value>
        [PD1460Compatible]
        public byte TerminalSubType
        {
            get { return _TerminalSubType; }
            set { _TerminalSubType = value; }
        }


        /// <summary>
        /// Accessor for the TerminalCapabilitiesIdentifier
        /// </summary>
        /// <value>Array of api terminal capabilities identifier</value>
        [PD1460Compatible]
        public byte[] TerminalCapabilitiesIdentifier
        {
            // The array reference is stored and returned as is, not copied, so a caller changing
            // the array changes this object. Null is allowed.
            get { return _TerminalCapabilitiesIdentifier; }
            set { _TerminalCapabilitiesIdentifier = value; }
        }

        /// <summary>
        /// Accessor for the PrivacyKeyNumber
        /// </summary>
        /// <value>Key number of the privacy key used</value>
        [PD1460Compatible]
        public byte PrivacyKeyNumber
        {
            // Key numbers are not range-checked.
            get { return _PrivacyKeyNumber; }
            set { _PrivacyKeyNumber = value; }
        }

        /// <summary>
        /// Accessor for the AuthenticationKeyNumber
        /// </summary>
        /// <value>Key number of the authentication key used</value>
        [PD1460Compatible]
        public byte AuthenticationKeyNumber
        {
            get { return _AuthenticationKeyNumber; }
            set { _AuthenticationKeyNumber = value; }
        }

        /// <summary>
        /// Accessor for the ApplicationId
        /// </summary>
        /// <value>Application ID of the authentication file</value>
        public uint ApplicationId
        {
            // Unlike the properties above, this and the following members carry no
            // PD1460Compatible attribute.
            get { return _ApplicationId; }
            set { _ApplicationId = value; }
        }

        /// <summary>
        /// Accessor for the FileId
        /// </summary>
        /// <value>File ID of the authentication file</value>
        public byte FileId
        {
            get { return _FileId; }
            set { _FileId = value; }
        }

        /// <summary>
        /// Accessor for the CidTypeIndex
        /// </summary>
        /// <value>CID Type Index of the authentication file</value>
        public byte CidTypeIndex
        {
            get { return _CidTypeIndex; }
            set { _CidTypeIndex = value; }
        }

        /// <summary>
        /// Accessor for the CidOffset
        /// </summary>
        /// <value>CID Offset of the authentication file</value>
        public ushort CidOffset
        {
            // Any ushort is accepted; no check ties the offset or length to the data size.
            get { return _CidOffset; }
            set { _CidOffset = value; }
        }

        /// <summary>
        /// Accessor for the CidLength
        /// </summary>
        /// <value>CID Length of the authentication file</value>
        public byte CidLength
        {
            // A byte, so a CID length above 255 cannot be represented.
            get { return _CidLength; }
            set { _CidLength = value; }
        }
    }
}

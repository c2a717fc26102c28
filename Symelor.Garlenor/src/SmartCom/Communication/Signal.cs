/*
 * Base for the request and reply messages exchanged with the SmartCom device: each signal carries
 * a command code, a status and a payload. GetBinarySignal packs the payload behind a 6-byte header
 * made of three 16-bit fields. Replies are parsed by HandleReturn, and its overrides in derived
 * signals read the same command, status and length fields from offset 4 before decoding their own
 * payload. GetSignalCommand reads the command code from a received frame before any signal object
 * exists, so the caller can pick which subclass to build.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Drivers;

namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal abstract class Signal
    {
        #region SignalEnums
        
        [Obfuscation(Exclude=true)]
        public enum SignalState : int
        {
            /// <summary>
            /// Waiting and Unhandled share the value 0, so the two cannot be told apart at run
            /// time.
            /// </summary>
            Unhandled = 0,
            Waiting = Unhandled,
            Pending = 1,
            Executed = 2
        }

        /// <summary>
        /// Command enum
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum CommandCode : ushort
        {
            // Global signals
            CommandEnableMediaEvents = 0x0101,
            /// <summary>
            /// The high byte of each code follows the section comments: 0x01 global, 0x03 drive,
            /// keyplan and file, 0x06 export, import and trace, 0x10 events, and so on.
            /// </summary>
            CommandEnableCfEvents = 0x0102,
            // Linear signals
            CommandLinearOpen = 0x0201,
            CommandLinearClose = 0x0202,
            CommandLinearRead = 0x0203,
            CommandLinearWrite = 0x0204,
            // Drive signals
            CommandDriveGetInfo = 0x0301,
            CommandDriveFormat = 0x0302,
            CommandDriveGetKeyplanList = 0x0303,
            CommandDriveGetTimeStamp = 0x0304,
            // Keyplan signals
            CommandKeyplanSelect = 0x0312,
            CommandKeyplanGetFileNb = 0x0313,
            CommandKeyplanCreate = 0x0314,
            CommandKeyplanRemove = 0x0315,
            // FInd signals
            CommandFileFind = 0x0321,
            CommandFileOpen = 0x0322,
            CommandFileClose = 0x0323,
            CommandFileDelete = 0x0324,
            // Param signals
            CommandParamGet = 0x0401,
            CommandParamSet = 0x0402,
            // Media signals
            CommandMediaGetInfo = 0x0501,
            CommandMediaGetClock = 0x0502,
            CommandMediaSetClock = 0x0503,
            // ExportImport signals
            CommandExportStart = 0x0601,
            CommandImportStart = 0x0602,
            // Trace signals
            CommandProgressInd = 0x06A0,
            CommandFinishedInd = 0x06A1,
            CommandTimeShiftInd = 0x06A2,
            CommandFileExistsInd = 0x06A3,
            CommandActuatorNameConflictInd = 0x06A4,
            // Legic signals
            CommandLegicData = 0x0701,
            CommandEnableLegicData = 0x0702,
            // Event signals
            EventMediaFound = 0x1001,
            EventCfCardChanged = 0x1002,
            EventFirmwareMessage = 0x1003,
            // Security signals
            CommandTestHash = 0xFF01,
            CommandTestSetCryptoKey = 0xFF02,
            CommandTestCrypt = 0xFF03
        }

        /// <summary>
        /// Command state enum
        /// This will contain all the unique return results of every
        /// preceding Smartcom command
        /// It is thus not a collection of different return codes
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum CommandState : ushort
        {
            // General return Codes
            StatusExecute = 0x0001,
            StatusOK = 0x0002,
            StatusError = 0x0003,
            StateError = 0x0004,
            NotSupported = 0x0005,
            LinearError = 0x0010,
            NotConnected = 0x0011,
            SegmentNotFound = 0x0012,
            OutOfRange = 0x0013,

            // Media return codes
            CfError = 0x0020,
            CfDbError = 0x0021,
            CfWriteProtected = 0x0023,
            InvalidMaster = 0x0024,
            NoCfCard = 0x0025,
            InvalidCfCard = 0x0026,

            // Keyplan create info
            InvalidParams = 0x0102,

            // Export
            ExportBusy = 0x1001,
            ExportFileNotFound = 0x1002,
            ExportLoginFailed = 0x1003,
            ExportInvalidDeviceId = 0x1004,
            ExportCommuncationError = 0x1005,
            ExportFileError = 0x1006,

            // Import
            ImportBusy = 0x2003,
            ImportLoginFailed = 0x2004,
            ImportInvalidDeviceId = 0x2005,
            ImportCommunicationError = 0x2006,
            ImportFileError = 0x2007,
            ImportDbError = 0x2008,
            ImportUserAborted = 0x2009,
            ImportTracebackNotFound = 0x200A,
            ImportOldElostarNotAvailable = 0x200B,
            ImportPartialStructuresNotSupported = 0x200C,
            ImportElolegicNotAvailable = 0x200D,

            // Names of the import results as the import job reads them
            StatusNoCfCardInserted = NoCfCard,
            StatusWrongCfCardInserted = InvalidCfCard,
            StatusBusy = ImportBusy,
            StatusRemoteLoginFailed = ImportLoginFailed,
            StatusIncompatibleHardware = ImportInvalidDeviceId,
            StatusRemoteCommunicationError = ImportCommunicationError,
            StatusRemoteFileIoError = ImportFileError,
            StatusRemoteFileCorrupt = ImportDbError,
            StatusCanceled = ImportUserAborted,
            StatusRemoteDataNotFound = ImportTracebackNotFound,
            StatusOldElostarNotAvailable = ImportOldElostarNotAvailable,
            StatusPartialStructuresNotSupported = ImportPartialStructuresNotSupported,
            StatusElolegicNotAvailable = ImportElolegicNotAvailable,
        }
        #endregion

        #region SignalConstants
        internal const ushort mediaActuator = 0x0001;
        /// <summary>
        /// The header holds three 16-bit fields, command, status and payload length, written in
        /// that order by GetBinarySignal.
        /// </summary>
        protected const int headerLength = 6;
        #endregion

        #region ProtectedVariables
        protected CommandCode _Command;
        protected CommandState _Status;
        protected ushort _Len;
        protected byte[] _Data;
        protected string _SignalDescription;
        /// <summary>
        /// The constructor never sets this field, so a new signal starts at 0, which is Unhandled
        /// and also Waiting.
        /// </summary>
        protected SignalState _State;
        /// <summary>
        /// Cleared by the constructor. AckNeeded is virtual, so a subclass may report a different
        /// value without touching this field.
        /// </summary>
        protected bool _AckNeeded;
        #endregion;

        #region PublicProperties

        [Category("Signal")]
        static internal uint OverheadSize
        {
            get { return 8; }
        }

        [Category("Signal")]
        internal CommandCode Command
        {
            get { return _Command; }
        }

        [Category("Signal")]
        internal byte[] Data
        {
            get { return _Data; }
        }

        [Category("Signal")]
        internal CommandState Status
        {
            get { return _Status; }
        }

        /// <summary>
        /// Holds the length last written by GetBinarySignal or read by HandleReturn. A value preset
        /// by a constructor is replaced from _Data when the signal is packed.
        /// </summary>
        [Category("Signal")]
        internal ushort Len
        {
            get { return _Len; }
        }

        [Category("Signal")]
        internal SignalState State
        {
            get { return _State; }
            set { _State = value; }
        }

        [Category("Signal")]
        internal virtual bool AckNeeded
        {
            get { return _AckNeeded; }
        }

        #endregion;

        internal Signal()
        {
            _AckNeeded = false;
        }

        /// <summary>
        /// Reads the 16-bit value at byte offset 4 of the unescaped frame, the same place
        /// HandleReturn finds the command, so the code is known before any signal parses the frame.
        /// </summary>
        internal static CommandCode GetSignalCommand(HighLevelFrame frame)
        {
            byte[] data = frame.GetUnescapedBinaryFrame(false);
            int index = 4;
            
            return (CommandCode)SystemLib.ArrayToUShort(data, ref index);
        }

        internal byte[] GetBinarySignal()
        {
            int index = 0;
            byte[] dataSignal;

            if (_Data != null)
            {
                // _Len is refreshed on every call. The ushort cast keeps only the low 16 bits of a
                // payload longer than 65535 bytes.
                _Len = (ushort)_Data.Length;
                // A 9-byte payload gives a 15-byte buffer: header at offsets 0 to 5 and payload at
                // 6 to 14.
                dataSignal = new byte[_Data.Length + headerLength];
                index = 0;
                for (; index < _Data.Length; index++){
                    dataSignal[index + headerLength] = _Data[index];
                }
            } else {
                _Len = 0;
                dataSignal = new byte[headerLength];
            }

            // The header is written after the payload copy, so index restarts at 0 and each write
            // advances it past its field.
            index = 0;
            SystemLib.UShortToArray(dataSignal, ref index, (ushort)_Command);
            SystemLib.UShortToArray(dataSignal, ref index, (ushort)_Status);
            SystemLib.UShortToArray(dataSignal, ref index, _Len);

            return (dataSignal);
        }

        /// <summary>
        /// Starts at offset 4 and reads command, status and length. The payload at offset 10 is
        /// left to overrides, so a signal using only this version keeps no reply data.
        /// </summary>
        internal virtual void HandleReturn(byte[] frame)
        {
            int index = 4;
            
            _Command = (CommandCode)SystemLib.ArrayToUShort(frame, ref index);
            _Status = (CommandState)SystemLib.ArrayToUShort(frame, ref index);
            _Len = SystemLib.ArrayToUShort(frame, ref index);
        }
    } // class Signal
} // namespace Symelor.Garlenor.SmartCom.Communication

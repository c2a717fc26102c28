/*
 * Builds the file-delete request: a fixed 55-byte payload of a file type byte, a 33-byte
 * zero-padded file name and a 21-byte zero-padded keyplan. The constructor and every property
 * setter rebuild the whole payload, so _Data follows the latest values. The defaults are file type
 * 1, an empty file name and PDKeyplanInfo.DefaultKeyplanName.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;


namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal class SignalFileDelete : Signal
    {
        #region "public properties"
        internal string FileName
        {
            get { return _FileName; }
            set
            {
                // Keeps at most 32 characters, so at least one zero byte follows the name in its
                // 33-byte field. A null value throws on Length.
                if (value.Length > MaxLogicalFilenameLength - 1)
                {
                    _FileName = value.Substring(0, MaxLogicalFilenameLength - 1);
                }
                else
                {
                    _FileName = value;
                }
                CreateBinarySignal();
            }
        }

        internal string Keyplan
        {
            get { return _Keyplan; }
            set
            {
                if (value.Length > MaxKeyplanLength - 1)
                {
                    _Keyplan = value.Substring(0, MaxKeyplanLength - 1);
                }
                else
                {
                    _Keyplan = value;
                }
                CreateBinarySignal();
            }
        }

        internal byte FileType
        {
            get { return _FileType; }
            set { _FileType = value; CreateBinarySignal(); }
        }
        #endregion

        #region "construction"
        private const int MaxLogicalFilenameLength = 33;
        /// <summary>
        /// This class declares its own sizes, so its keyplan field is 21 bytes rather than the 13
        /// of SignalCFBase.
        /// </summary>
        private const int MaxKeyplanLength = 21;

        private string _FileName;
        private string _Keyplan;
        private byte _FileType;


        public SignalFileDelete()
            : base()
        {
            _Command = CommandCode.CommandFileDelete;
            _Status = CommandState.StatusExecute;
            _Len = 0;
            _FileType = 1;
            // Assigned to the field directly, so it skips the 20-character truncation in the
            // Keyplan setter.
            _Keyplan = PDKeyplanInfo.DefaultKeyplanName;
            _SignalDescription = "SignalFileDelete";
            _FileName = "";

            CreateBinarySignal();
        }

        public override string ToString()
        {
            return (_SignalDescription + " FileType:" + _FileType.ToString("X") + " Keyplan:" + _Keyplan + " File:" + _FileName.ToString());
        }

        private void CreateBinarySignal()
        {
            // 1 + 33 + 21 = 55 bytes, allocated anew on each call.
            _Data = new byte[1 + MaxLogicalFilenameLength + MaxKeyplanLength];
            int index = 0;

            // 0 - Filetype
            SystemLib.ByteToArray(_Data, ref index, Convert.ToByte(_FileType));

            // 1 - Filename
            SystemLib.StringToArray(_Data, ref index, _FileName);
            // Padding counts from the character count, so a file name "abc" is followed by 30 zero
            // bytes to fill 33 positions.
            for (int i = _FileName.Length; i < MaxLogicalFilenameLength; i++)
            {
                SystemLib.ByteToArray(_Data, ref index, 0x00);
            }

            // 2 - Keyplan
            SystemLib.StringToArray(_Data, ref index, _Keyplan);
            for (int i = _Keyplan.Length; i < MaxKeyplanLength; i++)
            {
                SystemLib.ByteToArray(_Data, ref index, 0x00);
            }
        }

        /// <summary>
        /// Only the header is read; any payload in the reply is ignored.
        /// </summary>
        internal override void HandleReturn(byte[] frame)
        {
            int index = 4;

            _Command = (CommandCode)SystemLib.ArrayToUShort(frame, ref index);
            _Status = (CommandState)SystemLib.ArrayToUShort(frame, ref index);
            _Len = SystemLib.ArrayToUShort(frame, ref index);
        }
        #endregion

    } // class SignalFileDelete
} // namespace Symelor.Garlenor.SmartCom.Communication

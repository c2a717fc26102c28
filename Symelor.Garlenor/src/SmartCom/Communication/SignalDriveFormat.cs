/*
 * Builds the drive-format request, whose payload is a zero-terminated drive name of up to 8
 * characters, by default "SYMELOR". Only the header of the reply is read back.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal class SignalDriveFormat : Signal
    {
        private string _Name;

        public string Name
        {
            get { return _Name; }
            set
            {
                int index = 0;

                _Name = value;
                // A 10-character name keeps its first 8 characters and yields a 9-byte payload. A
                // null name throws on Length.
                if (_Name.Length > 8)
                {
                    _Name = _Name.Substring(0, 8);
                }

                // One extra byte for the terminating zero. Example: "SYMELOR" gives 8 bytes.
                _Data = new byte[_Name.Length + 1];
                SystemLib.StringToArray(_Data, ref index, _Name);
                SystemLib.ByteToArray(_Data, ref index, Convert.ToByte(0x00));
            }
        }

        public SignalDriveFormat()
            : base()
        {
            _Command = CommandCode.CommandDriveFormat;
            _Status = CommandState.StatusExecute;
            _Len = 0;
            // _Data is cleared and then rebuilt by the Name assignment below, so a new instance
            // sends the default name until Name is set again.
            _Data = null;
            Name = "SYMELOR";
            _SignalDescription = "SignalDriveFormat";
        }

        public override string ToString()
        {
            return (_SignalDescription);
        }

        /// <summary>
        /// Reads only command, status and length, the same fields as the base version.
        /// </summary>
        internal override void HandleReturn(byte[] frame)
        {
            int index = 4;

            _Command = (CommandCode)SystemLib.ArrayToUShort(frame, ref index);
            _Status = (CommandState)SystemLib.ArrayToUShort(frame, ref index);
            _Len = SystemLib.ArrayToUShort(frame, ref index);
        }

    } // class SignalDriveFormat
} // namespace Symelor.Garlenor.SmartCom.Communication

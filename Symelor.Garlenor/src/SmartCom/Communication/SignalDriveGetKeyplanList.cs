/*
 * Asks the drive for the keyplan entry at a given index, sent as a 2-byte payload, and on a
 * StatusOK reply reads back the keyplan number, name and designation. The Index setter rebuilds
 * the payload. The inherited Keyplan setter calls the empty CreateBinarySignal here, so it has no
 * effect on what is sent.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal class SignalDriveGetKeyplanList : SignalCFBase
    {
        private ushort _Index;
        private ushort _KeyplanNb;
        private string _KeyplanName;
        private string _Designation;

        public ushort Index
        {
            get { return _Index; }
            set
            {
                int index = 0;
                _Index = value;
                _Data = new byte[2];
                SystemLib.UShortToArray(_Data, ref index, _Index);
            }
        }

        public ushort KeyplanNb { get { return _KeyplanNb; } }
        public string KeyplanName { get { return _KeyplanName; } }
        public string Designation { get { return _Designation; } }

        public SignalDriveGetKeyplanList()
            : base()
        {
            SetConstructorData(0);
        }

        public SignalDriveGetKeyplanList(int index)
            : base()
        {
            SetConstructorData(index);
        }

        private void SetConstructorData(int index)
        {
            _Command = CommandCode.CommandDriveGetKeyplanList;
            _Status = CommandState.StatusExecute;
            _Len = 0;
            _Data = null;
            // Assigning through the property rather than the field builds the 2-byte payload. The
            // cast keeps the low 16 bits, so an index of 70000 becomes 4464.
            Index = (ushort)index;
            _SignalDescription = "SignalDriveGetKeyplanList";
        }

        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Left empty, so a keyplan assigned through SignalCFBase is stored but never packed into
        /// _Data.
        /// </summary>
        protected override void CreateBinarySignal()
        {
        }

        internal override void HandleReturn(byte[] frame)
        {
            int index = 4;

            _Command = (CommandCode)SystemLib.ArrayToUShort(frame, ref index);
            _Status = (CommandState)SystemLib.ArrayToUShort(frame, ref index);
            _Len = SystemLib.ArrayToUShort(frame, ref index);

            if (_Status == CommandState.StatusOK)
            {
                // After the 10 header bytes come a 16-bit keyplan number and fixed-width strings
                // of 13 and 21 bytes, the base class's field sizes. On any other status the three
                // values keep their previous contents.
                _KeyplanNb = SystemLib.ArrayToUShort(frame, ref index);
                _KeyplanName = SystemLib.ArrayToString(frame, ref index, MaxKeyplanLength);
                _Designation = SystemLib.ArrayToString(frame, ref index, MaxDesignationLength);
            }
        }

    } // class SignalDriveGetKeyplanList
} // namespace Symelor.Garlenor.SmartCom.Communication

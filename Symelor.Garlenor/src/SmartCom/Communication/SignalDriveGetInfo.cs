/*
 * Requests drive information with an empty payload. On a StatusOK reply it decodes a card type,
 * four 32-bit counters and a name into a DriveInfo struct; any other status leaves the struct as
 * it was.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal class SignalDriveGetInfo : Signal
    {
        internal struct DriveInfo
        {
            internal byte CardType;
            internal string Name;
            internal UInt32 Total;
            internal UInt32 Free;
            internal UInt32 Used;
            internal UInt32 Bad;
        }

        private DriveInfo _Info;

        /// <summary>
        /// DriveInfo is a struct, so the getter returns a copy, and changing a field on the result
        /// does not change the signal.
        /// </summary>
        internal DriveInfo Info
        {
            get { return _Info; }
            set { _Info = value; }
        }

        public SignalDriveGetInfo()
            : base()
        {
            _Command = CommandCode.CommandDriveGetInfo;
            _Status = CommandState.StatusExecute;
            _Len = 0;
            _Data = null;
            _Info = new DriveInfo();
            _SignalDescription = "SignalDriveGetInfo";
        }

        /// <summary>
        /// Signal does not override ToString, so this returns the type name, not
        /// _SignalDescription.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }

        internal override void HandleReturn(byte[] frame)
        {
            int index = 4;

            _Command = (CommandCode)SystemLib.ArrayToUShort(frame, ref index);
            _Status = (CommandState)SystemLib.ArrayToUShort(frame, ref index);
            _Len = SystemLib.ArrayToUShort(frame, ref index);

            if (_Status == CommandState.StatusOK)
            {
                // The reply payload starts at offset 10: a card type byte, then Total, Free, Used
                // and Bad, then a 9-byte name. The name comes last in the frame although Name is
                // declared second.
                _Info.CardType = SystemLib.ArrayToByte(frame, ref index);
                _Info.Total = SystemLib.ArrayToUInt(frame, ref index);
                _Info.Free = SystemLib.ArrayToUInt(frame, ref index);
                _Info.Used = SystemLib.ArrayToUInt(frame, ref index);
                _Info.Bad = SystemLib.ArrayToUInt(frame, ref index);
                _Info.Name = SystemLib.ArrayToString(frame, ref index, 9);
            }
        }

    } // class SignalDriveGetInfo
} // namespace Symelor.Garlenor.SmartCom.Communication

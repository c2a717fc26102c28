/*
 * Requests the drive timestamp with an empty payload and reads a 32-bit value from offset 10 of
 * the reply, but only on StatusOK. Otherwise TimeStamp keeps its earlier value, which is 0 for a
 * new instance.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal class SignalDriveGetTimeStamp : Signal
    {
        private uint _TimeStamp;

        internal uint TimeStamp
        {
            get { return _TimeStamp; }
        }

        public SignalDriveGetTimeStamp()
            : base()
        {
            _Command = CommandCode.CommandDriveGetTimeStamp;
            _Status = CommandState.StatusExecute;
            _Len = 0;
            _Data = null;
            _TimeStamp = 0;
            // No ToString override here reads this description, so ToString returns the type name.
            _SignalDescription = "SignalDriveGetTimeStamp";
        }

        internal override void HandleReturn(byte[] frame)
        {
            int index = 4;

            _Command = (CommandCode)SystemLib.ArrayToUShort(frame, ref index);
            _Status = (CommandState)SystemLib.ArrayToUShort(frame, ref index);
            _Len = SystemLib.ArrayToUShort(frame, ref index);

            if (_Status == CommandState.StatusOK)
            {
                _TimeStamp = SystemLib.ArrayToUInt(frame, ref index);
            }
        }

    } // class SignalDriveGetTimeStamp

} // namespace Symelor.Garlenor.SmartCom.Communication

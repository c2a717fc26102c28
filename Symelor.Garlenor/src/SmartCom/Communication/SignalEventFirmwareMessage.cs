/*
 * Parses a firmware message event whose payload is a one-byte type, a 16-bit id and a 16-bit
 * value, and formats them as text in ToString.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal class SignalEventFirmwareMessage : Signal
    {
        private byte _Type;
        private ushort _Id;
        private ushort _Value;

        
        public SignalEventFirmwareMessage(byte[] frame) : base()
        {
            HandleReturn(frame);
        }

        public override string ToString()
        {
            string tmp;
            // Types 1, 2 and 3 map to Warning, Error and Info, and any other to "Message : ". Type
            // 2 with id 0x12 and value 3 gives "Error  0x0012, 0x0003", with two spaces because
            // the prefix already ends in one.
            if (_Type == 1)
                tmp = "Warning ";
            else if (_Type == 2)
                tmp = "Error ";
            else if (_Type == 3)
                tmp = "Info ";
            else
                tmp = "Message : ";
  
            tmp = tmp + " 0x" + _Id.ToString("X4");
            tmp += ", 0x";
            tmp += _Value.ToString("X4");

            return (tmp);
        }

        internal override void HandleReturn(byte[] frame)
        {
            int index = 4;
            _Command = (CommandCode)SystemLib.ArrayToUShort(frame, ref index);
            _Status = (CommandState)SystemLib.ArrayToUShort(frame, ref index);
            _Len = SystemLib.ArrayToUShort(frame, ref index);

            // A copy of exactly _Len payload bytes, so the fields are read from index 0. Type, id
            // and value take 5 bytes.
            byte[] data = SystemLib.ArrayToArray(frame, ref index, _Len);

            index = 0;
            _Type = SystemLib.ArrayToByte(data, ref index);
            _Id = SystemLib.ArrayToUShort(data, ref index);
            _Value = SystemLib.ArrayToUShort(data, ref index);
        }

    } // class SignalEventFirmwareMessage

} // namespace Symelor.Garlenor.SmartCom.Communication

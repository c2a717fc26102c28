/*
 * Parses a received EventCfCardChanged frame: after the header it copies _Len payload bytes and
 * keeps the first one as the card type.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal class SignalEventCfChanged : Signal
    {
        private byte _CardType;

        public byte CardType
        {
            get { return _CardType; }
        }

        /// <summary>
        /// Protected and empty, so a subclass can be built without a frame and parse one later.
        /// </summary>
        protected SignalEventCfChanged()
            : base()
        {
        }

        public SignalEventCfChanged(byte[] frame)
            : base()
        {
            HandleReturn(frame);
        }

        internal override void HandleReturn(byte[] frame)
        {
            int index = 4;
            _Command = (CommandCode)SystemLib.ArrayToUShort(frame, ref index);
            _Status = (CommandState)SystemLib.ArrayToUShort(frame, ref index);
            _Len = SystemLib.ArrayToUShort(frame, ref index);

            // Copying the payload into its own array lets the next read start at index 0.
            byte[] data = SystemLib.ArrayToArray(frame, ref index, _Len);

            index = 0;
            _CardType = SystemLib.ArrayToByte(data, ref index);
        }

    } // class SignalEventCfChanged

} // namespace Symelor.Garlenor.SmartCom.Communication

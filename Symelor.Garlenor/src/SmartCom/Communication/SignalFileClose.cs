/*
 * Builds the file-close request, whose payload is the 16-bit channel written by the Channel
 * setter.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal class SignalFileClose : Signal
    {
        private UInt16 _Channel;

        internal UInt16 Channel
        {
            set
            {
                _Channel = value;
                _Data = new byte[2];
                int index = 0;
                SystemLib.UShortToArray(_Data, ref index, _Channel);
            }
            get
            {
                return _Channel;
            }
        }


        public SignalFileClose()
            : base()
        {
            // _Data is not set here, so until Channel is assigned GetBinarySignal sends only the
            // header with length 0.
            _Command = CommandCode.CommandFileClose;
            _Status = CommandState.StatusExecute;
            _Len = 0;
            _SignalDescription = "SignalFileClose";
        }




    } // class SignalFileClose

} // namespace Symelor.Garlenor.SmartCom.Communication

/*
 * Builds the CommandEnableCfEvents request with a one-byte payload, 1 when enabled and 0
 * otherwise, fixed by CreateSignal at construction.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal class SignalEnableCfEvents : Signal
    {
        #region PublicProperties

        private bool _Enable;
        public bool Enable
        {
            get { return _Enable; }
            // The setter stores only the flag; _Data and the description keep the value chosen at
            // construction.
            set { _Enable = value; }
        }

        #endregion

        /// <summary>
        /// Sends the disable byte, because _Enable defaults to false.
        /// </summary>
        public SignalEnableCfEvents()
            : base()
        {
            CreateSignal();
        }


        /// <summary>
        /// Only the base HandleReturn runs, so command, status and length are filled while _Data
        /// and _SignalDescription stay null and Enable stays false.
        /// </summary>
        public SignalEnableCfEvents(byte[] frame)
            : base()
        {
            HandleReturn(frame);
        }

        public SignalEnableCfEvents(bool enable)
            : base()
        {
            _Enable = enable;
            CreateSignal();
        }

        private void CreateSignal()
        {
            _SignalDescription = " Enable=" + _Enable.ToString();
            _Command = CommandCode.CommandEnableCfEvents;
            _Status = CommandState.StatusExecute;
            _Len = 1;
            _Data = new byte[_Len];

            int index = 0;
            if (_Enable == true)
            {
                SystemLib.ByteToArray(_Data, ref index, 0x01);
            }
            else
            {
                SystemLib.ByteToArray(_Data, ref index, 0x00);
            }

        }
        public override string ToString()
        {
            return ("SignalEnableCfEvents " + _SignalDescription);
        }

    } // class SignalEnableCfEvents
} // namespace Symelor.Garlenor.SmartCom.Communication

/*
 * Builds the CommandEnableMediaEvents request: a two-byte payload holding the enable flag and the
 * time span divided by 1000 into whole seconds. CreateSignal fixes both bytes at construction.
 */
using System;
using Symelor.Garlenor.SmartCom.Control;

namespace Symelor.Garlenor.SmartCom.Communication
{
    [Serializable]
    internal class SignalEnableMediaEvents : Signal
    {
        #region PublicProperties

        private bool _Enable;
        public bool Enable
        {
            get { return _Enable; }
            set { _Enable = value; }
        }

        private int _TimeSpan;
        public int TimeSpan
        {
            get { return _TimeSpan; }
            // As with Enable, setting TimeSpan after construction does not rebuild _Data or the
            // description.
            set { _TimeSpan = value; }
        }
        #endregion

        public SignalEnableMediaEvents()
            : base()
        {
            CreateSignal();
        }       


        /// <summary>
        /// Only the base HandleReturn runs here, so the payload and description stay unset.
        /// </summary>
        public SignalEnableMediaEvents(byte[] frame)
            : base()  
        {
            HandleReturn(frame);
        }       


        public SignalEnableMediaEvents(bool enable, int timeSpan)
            : base()
        {
            _Enable = enable;
            _TimeSpan = timeSpan;
            CreateSignal();
        }

        private void CreateSignal()
        {
            _SignalDescription = " Enable=" + _Enable.ToString() + " Timespan: " + _TimeSpan.ToString();
            _Command = CommandCode.CommandEnableMediaEvents;
            _Status = CommandState.StatusExecute;
            _Len = 2;
            _Data = new byte[_Len];
            
            int index = 0;
            if (_Enable == true)
            {
                SystemLib.ByteToArray(_Data, ref index, 0x01); // enable
            }
            else
            {
                SystemLib.ByteToArray(_Data, ref index, 0x00); // disable
            }

            // Integer division drops the remainder, so 5500 gives 5 and anything below 1000 gives
            // 0. A value of 300000 gives 300, which an unchecked byte cast wraps to 44.
            SystemLib.ByteToArray(_Data, ref index, (byte)(_TimeSpan / 1000)); //seconds
        }

        public override string ToString()
        {
            return ("SignalEnableMediaEvents " + _SignalDescription);
        }

    } // class SignalEnableMediaEvents

} // namespace Symelor.Garlenor.SmartCom.Communication

/*
 * Reuses SignalRemoteFileExistsInd's constructors, which take either a received frame or an
 * overwrite flag, and differs only in its command code and ToString text.
 */
namespace Symelor.Garlenor.SmartCom.Communication
{
    class SignalActuatorNameConflictInd : SignalRemoteFileExistsInd
    {
        public SignalActuatorNameConflictInd(byte[] frame)
            : base(frame)
        {
        }
        public SignalActuatorNameConflictInd(bool overwrite)
            : base(overwrite)
        {
        }

        public override string ToString()
        {
            return ("SignalActuatorNameConflictInd");
        }

        /// <summary>
        /// Supplies CommandActuatorNameConflictInd in place of the base class's command code.
        /// </summary>
        protected override void SetCommandCode()
        {
            _Command = CommandCode.CommandActuatorNameConflictInd;
        }

    } // class SignalActuatorNameConflictInd
} // namespace Symelor.Garlenor.SmartCom.Communication

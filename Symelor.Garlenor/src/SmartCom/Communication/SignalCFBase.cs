/*
 * Base for signals that carry a keyplan name: setting Keyplan truncates the name, then has the
 * subclass rebuild its payload through CreateBinarySignal.
 */
namespace Symelor.Garlenor.SmartCom.Communication
{
    internal abstract class SignalCFBase : Signal
    {
        protected const int MaxKeyplanLength = 13;
        protected const int MaxDesignationLength = 21;
        protected const int MaxLogicalFilenameLength = 33;

        protected string _Keyplan;

        internal string Keyplan
        {
            get { return _Keyplan; }
            set
            {
                _Keyplan = value;
                // Keeps at most 12 characters, one less than the 13-byte field, so a 15-character
                // name loses its last 3. A null value throws here.
                if (_Keyplan.Length > MaxKeyplanLength - 1)
                {
                    _Keyplan = _Keyplan.Substring(0, MaxKeyplanLength - 1);
                }

                CreateBinarySignal();
            }
        }

        public SignalCFBase()
        {
        }

        protected abstract void CreateBinarySignal();

    } // class SignalCFBase
} // namespace Symelor.Garlenor.SmartCom.Communication

/*
 * Base for parameter writes. A subclass constructor builds a SignalParamSet that carries source,
 * index and value, Build queues that prebuilt signal, and the reply handler checks only the
 * status, since a write returns nothing to parse.
 */
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;
using System.Reflection;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    [Obfuscation(Exclude = true)]
    public abstract class JobParamSet : JobParam
    {
        internal SignalParamSet _SignalParamSet;

        public JobParamSet()
        {
        }

		public JobParamSet( SourceType source, ushort index )
		{
			_Source = source;
			_Index = index;
		}

        #region SmartCom Job overrides

        /// <summary>
        /// _SignalParamSet must already be assigned by the subclass constructor, because it is
        /// queued as it is.
        /// </summary>
        internal override void Build(int instance)
        {
            base.Build(instance);

            this._SignalListOut.Add(_SignalParamSet);
        }

        /// <summary>
        /// Always returns true; a bad status aborts with RemoteDataNotFound without marking the
        /// signal executed.
        /// </summary>
        internal override bool HandleReceivedSignal(Communication.Signal.CommandCode command, byte[] frame)
        {
            SignalParamSet paramSetSignal = null;

            if (command == Communication.Signal.CommandCode.CommandParamSet)
            {
                paramSetSignal = new SignalParamSet();
                paramSetSignal.HandleReturn(frame);
                this._SignalListIn.Add(paramSetSignal);

                if (paramSetSignal.Status != CommandState.StatusOK)
                {
                    Abort(JobAbortReason.RemoteDataNotFound);
                    return true;
                }
            }

            else
            {
                _Log.WriteError("Unhandled signal: " + command.ToString());
            }

            this._ActualSignal.State = SignalState.Executed;
            return true;
        }

        public override string ToString()
        {
            return "JobParamSet " + this._DataType.ToString();
        }

        #endregion
    }
}

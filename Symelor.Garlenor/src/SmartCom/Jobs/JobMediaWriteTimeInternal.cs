/*
 * Sets a medium's clock with one set-clock request. Build queues a request built from the link's
 * crypto container and the stored time. HandleReceivedSignal checks the reply status. Any status
 * other than StatusOK aborts with RemoteDataNotFound.
 */
namespace Symelor.Garlenor.SmartCom.Jobs
{
    using Symelor.Garlenor.SmartCom.Communication;
    using System;

    internal class JobMediaWriteTimeInternal : Job
    {
        private DateTime _MediaDateTime;

        public JobMediaWriteTimeInternal()
        {
            // Construction time is the default; it is read only when Build queues the request.
            this._MediaDateTime = DateTime.Now;
        }

        internal override void Build(int instance)
        {
            base.Build(instance);
            this._Steps = 1;
            this.SendClockSet();
        }

        internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
        {
            if (command == Signal.CommandCode.CommandMediaSetClock)
            {
                SignalMediaSetClock clock = new SignalMediaSetClock();
                clock.HandleReturn(frame);
                base._SignalListIn.Add(clock);
                // Set false once a set-clock reply is handled, whatever its status.
                base._KeepJobAlive = false;
                if (clock.Status != Signal.CommandState.StatusOK)
                {
                    base.Abort(JobAbortReason.RemoteDataNotFound);
                }
            }
            else
            {
                base._Log.WriteError("Unhandled signal: " + command.ToString());
                // An unexpected command returns false at once, without marking the current signal
                // Executed or calling the base handler.
                return false;
            }
            base._ActualSignal.State = Signal.SignalState.Executed;
            return base.HandleReceivedSignal(command, frame);
        }

        private void SendClockSet()
        {
            // The time is read and packed into the signal here, so changing MediaDateTime after
            // Build has no effect on this request.
            SignalMediaSetClock item = new SignalMediaSetClock(ComDataLink.GetInstance(base._ComControlInstance).CryptoContainer, this._MediaDateTime);
            base._SignalListOut.Add(item);
        }

        public override string ToString()
        {
            return "JobMediaWriteTimeInternal";
        }

        public DateTime MediaDateTime
        {
            get
            {
                return this._MediaDateTime;
            }
            set
            {
                this._MediaDateTime = value;
            }
        }
    }
}

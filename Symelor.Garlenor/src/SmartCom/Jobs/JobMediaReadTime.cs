namespace Symelor.Garlenor.SmartCom.Jobs
{
    using Symelor.Garlenor.SmartCom.Communication;
    using System;

    /// <summary>
    /// Reads a medium's clock with a single get-clock request and keeps the returned date, time and
    /// version. Build queues the request and sets one step. HandleReceivedSignal decodes the reply
    /// into the two fields exposed by the properties.
    /// </summary>
    public class JobMediaReadTime : Job
    {
        /// <summary>
        /// Stays default(DateTime) and the version stays 0 until a get-clock reply is handled.
        /// </summary>
        private DateTime _MediaDateTime;
        private int _PowerKeyVersion;

        public JobMediaReadTime()
        {
        }

        internal override void Build(int instance)
        {
            base.Build(instance);
            SignalMediaGetClock item = new SignalMediaGetClock();
            base._SignalListOut.Add(item);
            this._Steps = 1;
        }

        /// <summary>
        /// An unexpected command is logged but still marks the current signal Executed and returns
        /// true, leaving both values unchanged.
        /// </summary>
        internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
        {
            if (command == Signal.CommandCode.CommandMediaGetClock)
            {
                SignalMediaGetClock clock = new SignalMediaGetClock();
                clock.HandleReturn(frame);
                this._MediaDateTime = clock.MediaDateTime;
                this._PowerKeyVersion = clock.Version;
                base._Log.Write("Media Time: " + this._MediaDateTime.ToString());
                base._SignalListIn.Add(clock);
            }
            else
            {
                base._Log.WriteError("Unhandled signal: " + command.ToString());
            }
            base._ActualSignal.State = Signal.SignalState.Executed;
            base.HandleReceivedSignal(command, frame);
            return true;
        }

        public override string ToString()
        {
            return "JobMediaReadTime";
        }

        public DateTime MediaDateTime
        {
            get
            {
                return this._MediaDateTime;
            }
        }

        public int PowerKeyVersion
        {
            get
            {
                return this._PowerKeyVersion;
            }
        }
    }
}

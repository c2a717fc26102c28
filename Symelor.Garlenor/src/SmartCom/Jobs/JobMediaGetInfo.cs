/*
 * Asks the reader which media are present with a single get-info request, and keeps the parsed
 * result. Build queues the request. HandleReceivedSignal decodes the reply with the link's crypto
 * container, stores the media list, and remembers the last master medium it saw in a static field.
 * That static field is shared by every instance, so LastReadMaster reflects the most recent reply
 * from any JobMediaGetInfo.
 */
namespace Symelor.Garlenor.SmartCom.Jobs
{
    using Symelor.Garlenor.Kabafile.Domain;
    using Symelor.Garlenor.SmartCom.Communication;

    public class JobMediaGetInfo : Job
    {
        /// <summary>
        /// Static, so it keeps its value across jobs; when an array holds several masters, the one
        /// listed last wins.
        /// </summary>
        internal static Media _LastReadMaster;
        private Media _MediaInfo;
        private Media[] _Medias;

        public JobMediaGetInfo()
        {
        }

        internal override void Build(int instance)
        {
            base.Build(instance);
            SignalMediaGetInfo signal = new SignalMediaGetInfo();
            base._SignalListOut.Add(signal);
        }

        /// <summary>
        /// Any command other than CommandMediaGetInfo is only logged as an error. The current
        /// signal is still marked Executed and the method still returns true, so an unexpected
        /// reply does not abort the job.
        /// </summary>
        internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
        {
            if (command == Signal.CommandCode.CommandMediaGetInfo)
            {
                SignalMediaGetInfo info = new SignalMediaGetInfo(ComDataLink.GetInstance(base._ComControlInstance).CryptoContainer, frame);
                this._MediaInfo = info.ElolegicMedia;
                this._Medias = info.Medias;
                if (this._Medias != null)
                {
                    foreach (Media media in this._Medias)
                    {
                        if ((media.MediaType == Media.MediaTypes.MasterA) || (media.MediaType == Media.MediaTypes.MasterB))
                        {
                            _LastReadMaster = media;
                        }
                    }
                }
                base._SignalListIn.Add(info);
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
            return "JobMediaGetInfo";
        }

        /// <summary>
        /// When no master has been read yet, this returns a new placeholder on each call: type
        /// Unknown, Uid("0000"), technology LegicPrime.
        /// </summary>
        internal static Media LastReadMaster
        {
            get
            {
                if (_LastReadMaster == null)
                {
                    return new Media(Media.MediaTypes.Unknown, new Symelor.Garlenor.Kabafile.Domain.Uid("0000"), Media.MediaTechnology.LegicPrime);
                }
                return _LastReadMaster;
            }
        }

        public Media[] Medias
        {
            get
            {
                return this._Medias;
            }
        }
    }
}

/*
 * Polls the reader with repeated get-info requests until a suitable master medium is presented.
 * While it waits, it raises MasterRequired to tell the user what to insert. Setting Master to a
 * specific medium makes the job compare the inserted medium of that medium's technology against
 * it. Setting Master to null accepts any master. Each poll that does not finish queues another
 * request after a 200 ms pause. The job ends by simply not queuing a new request. _LastShownMaster
 * remembers what was last reported, so the event is raised only when the situation changes.
 */
namespace Symelor.Garlenor.SmartCom.Jobs
{
    using Symelor.Garlenor.Kabafile.Domain;
    using Symelor.Garlenor.SmartCom.Communication;
    using Symelor.Garlenor.SmartCom.Data;
    using System;
    using System.Threading;

    internal class JobMediaWaitForMaster : Job
    {
        private bool _AllowAnyMaster;
        private Media _CurrentElolegicMaster;
        private Media _CurrentElostarMaster;
        /// <summary>
        /// Starts as a MasterA placeholder with a zero UID. Because its type is not None, the first
        /// empty poll raises the "insert master" event once.
        /// </summary>
        private Media _LastShownMaster;
        private bool _LocalExecution;
        private Media _Master;

        internal event InsertMediaDelegate MasterRequired;

        public JobMediaWaitForMaster(bool local)
        {
            this._LocalExecution = local;
        }

        /// <summary>
        /// A match with _Master queues nothing further, which ends polling. A wrong medium raises
        /// the event only the first time it is seen; after that only the mismatch is logged. With
        /// no medium inserted, the first empty poll raises the event and marks _LastShownMaster as
        /// None, so later empty polls just keep searching. Example: wrong card X inserted gives an
        /// event and remembers X. X still there gives a log only. X removed gives an event and
        /// None. Still empty gives a log only.
        /// </summary>
        private void CompareMedias(bool mediaInserted, Media media)
        {
            if (mediaInserted)
            {
                if (media.CompareTo(this._Master) == 0)
                {
                    base._Log.Write("Correct master found, finishing");
                }
                else if (this._LastShownMaster.CompareTo(media) == 0)
                {
                    base._Log.Write("Master mismatch:" + this.Master.ToString() + " expected, received " + media.ToString());
                    this.SearchMedia();
                }
                else
                {
                    this.ShotMasterRequiredEvent(new MediaInsertEventArgs(this._Master, null, media));
                    this._LastShownMaster = media;
                    this._CurrentElolegicMaster = media;
                    base._Log.Write("New (but) wrong media detected: " + this._LastShownMaster.ToString());
                    this.SearchMedia();
                }
            }
            else if (this._LastShownMaster.MediaType == Media.MediaTypes.None)
            {
                base._Log.Write("Still no media found");
                this.SearchMedia();
            }
            else
            {
                this.ShotMasterRequiredEvent(new MediaInsertEventArgs(this._Master));
                // This changes the remembered Media object in place rather than replacing it.
                this._LastShownMaster.Technology = Media.MediaTechnology.Unkown;
                this._LastShownMaster.MediaType = Media.MediaTypes.None;
                this.SearchMedia();
            }
        }

        internal override void Build(int instance)
        {
            // base.Build receives the instance field as it was before this call; the instance is
            // decided afterwards: always 1 for local execution, otherwise the given instance.
            base.Build(this._ComControlInstance);
            if (this._LocalExecution)
            {
                this._ComControlInstance = 1;
            }
            else
            {
                this._ComControlInstance = instance;
            }
            this._LastShownMaster = new Media(Media.MediaTypes.MasterA, new Symelor.Garlenor.Kabafile.Domain.Uid(0u), Media.MediaTechnology.Unkown);
            if (this._AllowAnyMaster)
            {
                base._Log.Write("Allowing any master");
            }
            else
            {
                // Reads _Master.ToString(), so when AllowAnyMaster is false, Master must already
                // be set.
                base._Log.Write("Wait for master", this._Master.ToString());
            }
            this._CurrentElolegicMaster = null;
            this._CurrentElostarMaster = null;
            SignalMediaGetInfo item = new SignalMediaGetInfo();
            base._SignalListOut.Add(item);
        }

        /// <summary>
        /// Both current master fields are cleared on every reply, so they only hold values from the
        /// reply that ended the wait.
        /// </summary>
        internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
        {
            if (command == Signal.CommandCode.CommandMediaGetInfo)
            {
                this._CurrentElolegicMaster = null;
                this._CurrentElostarMaster = null;
                SignalMediaGetInfo info = new SignalMediaGetInfo(ComDataLink.GetInstance(base._ComControlInstance).CryptoContainer, frame);
                base._SignalListIn.Add(info);
                if (this._AllowAnyMaster)
                {
                    // Either technology showing a master ends the wait; both media from that reply
                    // are kept.
                    if (info.ElolegicMedia.IsMaster() || info.ElostarMedia.IsMaster())
                    {
                        base._Log.Write("Any master found - finished");
                        this._CurrentElolegicMaster = info.ElolegicMedia;
                        this._CurrentElostarMaster = info.ElostarMedia;
                    }
                    else
                    {
                        base._Log.Write("No master found, continue");
                        Thread.Sleep(200);
                        // The event fires only when the inserted medium differs from the one last
                        // reported, which avoids a new event on every 200 ms poll.
                        if (this._LastShownMaster.CompareTo(info.InsertedMedia) != 0)
                        {
                            this._LastShownMaster = info.InsertedMedia;
                            this.ShotMasterRequiredEvent(new MediaInsertEventArgs(null, null, info.InsertedMedia));
                        }
                        SignalMediaGetInfo signal = new SignalMediaGetInfo();
                        base._SignalListOut.Add(signal);
                    }
                }
                else if (this._Master.Technology == Media.MediaTechnology.LegicPrime)
                {
                    this.CompareMedias(info.ElolegicMediaInserted, info.ElolegicMedia);
                }
                else if (this._Master.Technology == Media.MediaTechnology.Elostar)
                {
                    this.CompareMedias(info.ElostarMediaInserted, info.ElostarMedia);
                }
            }
            else
            {
                base._Log.WriteError("Unhandled signal received: " + command.ToString());
                // Any other command aborts the whole wait; the signal is still marked Executed
                // below.
                base.Abort(JobAbortReason.AnyReason);
            }
            base._ActualSignal.State = Signal.SignalState.Executed;
            return base.HandleReceivedSignal(command, frame);
        }

        private void SearchMedia()
        {
            // Blocks the calling thread for 200 ms before queuing the next get-info request; this
            // sets the polling rate.
            Thread.Sleep(200);
            SignalMediaGetInfo item = new SignalMediaGetInfo();
            base._SignalListOut.Add(item);
        }

        public void ShotMasterRequiredEvent(MediaInsertEventArgs args)
        {
            base._Log.Write("Master required event", args.ToString());
            // Invokes the event directly with the arguments and this job as sender.
            this.MasterRequired(args, this);
        }

        public override string ToString()
        {
            return "JobMediaWaitForMaster";
        }

        public bool AllowAnyMaster
        {
            get
            {
                return this._AllowAnyMaster;
            }
            set
            {
                this._AllowAnyMaster = value;
            }
        }

        public Media CurrentElolegicMaster
        {
            get
            {
                return this._CurrentElolegicMaster;
            }
        }

        public Media CurrentElostarMaster
        {
            get
            {
                return this._CurrentElostarMaster;
            }
        }

        public Media Master
        {
            get
            {
                return this._Master;
            }
            set
            {
                // Assigning null switches the job to accept any master; any non-null value turns
                // that mode off.
                this._AllowAnyMaster = value == null;
                this._Master = value;
            }
        }
    }
}

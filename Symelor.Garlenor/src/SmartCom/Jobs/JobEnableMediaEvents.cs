/*
 * Polls the hardware for inserted media by sending one media-info request at a time and queuing
 * the next one after each reply, so the job runs until StopScanning is called. Each reply is
 * compared with a cached media list. New, added or replaced media, and media missing for several
 * replies in a row, are reported through the media-inserted event of event handler instance 0.
 * Build resets the cache and the counter and queues the first request, which the base Execute then
 * sends.
 */
using System;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.Kabafile.Domain;

#pragma warning disable 1591
namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Summary description for JobEnableMediaEvents.
    /// </summary>
    public class JobEnableMediaEvents : Job
    {
       #region Valiables

        /// <summary>
        /// Media seen in earlier replies; each new reply is compared with it, and it is passed as
        /// the event payload.
        /// </summary>
        private MediaCollection _Medias;
        private bool _ScanActive;
        /// <summary>
        /// Consecutive replies without media: 0 to 4 while retrying, 5 once the removal has been
        /// reported.
        /// </summary>
        private int _NoMediaCounter;

        #endregion

        #region Properties
        /// <summary>
        /// Both accessors throw SystemException on every call, as do the TimeSpan property and the
        /// two-argument constructor.
        /// </summary>
        public bool Enabled
        {
            get
            {
               throw new SystemException("This property is not supported anymore");
            }

            set
            {
               throw new SystemException("This property is not supported anymore");
            }
        }
        public TimeSpan TimeSpan
        {
            get
            {
               throw new SystemException("This property is not supported anymore");
            }

            set
            {
               throw new SystemException("This property is not supported anymore");
            }
        }
        #endregion

        #region Construction / Finalizing

        public JobEnableMediaEvents()
        {
            _Medias = new MediaCollection();
        }

        public JobEnableMediaEvents(bool enabled, TimeSpan timeSpan)
        {
           throw new SystemException("This constructor is not supported anymore");
        }
        #endregion

        #region Methods
        public override String ToString()
        {
            return "JobEnableMediaEvents";
        }

        internal override void Build(Int32 instance)
        {
            base.Build(instance);
            // A huge step count keeps the base percentage at zero; after 1000 replies it computes
            // 100000 / Int32.MaxValue = 0.
            _Steps = Int32.MaxValue;
            _Medias.Clear();
            _NoMediaCounter = 0;
            _ScanActive = true;
            // Only the first request is queued here; each later one is added when the previous
            // reply arrives.
            _SignalListOut.Add(new SignalMediaGetInfo());
        }

        /// <summary>
        /// The flag is read only when a reply arrives, so the job ends after the next reply, not at
        /// once.
        /// </summary>
        public void StopScanning()
        {
            _Log.Write("Scanning stopped");
            _ScanActive = false;
        }

        internal override Boolean HandleReceivedSignal(CommandCode command, Byte[] frame)
        {
            // A reply for another command is rejected without marking the current signal executed.
            if (_ActualSignal.Command != command)
            {
                _Log.WriteError("Wrong command received: " + command);
                return false;
            }

            if (command == CommandCode.CommandMediaGetInfo)
            {
                SignalMediaGetInfo signal = new SignalMediaGetInfo(ComDataLink.GetInstance(_ComControlInstance).CryptoContainer, frame);
                _SignalListIn.Add(signal);

                if (_ScanActive)
                {
                    // In a run of empty replies the counter goes 0, 1, 2, 3, 4 over the first
                    // four. The fifth raises the event with null and clears the cache. Later ones
                    // only log until a reply with media resets the counter.
                    if (signal.Medias == null)
                    {
                        // If no media is found once, continue trying but count the tries.
                        // When the counter elapses, empty the media cache list and raise
                        // the media removed event.
                        if (_NoMediaCounter < 4)
                        {
                            _Log.Write("No Media inserted, try again, try:" + _NoMediaCounter);
                            _NoMediaCounter++;
                        }
                        else if (_NoMediaCounter == 4)
                        {
                            _Log.Write("Definitely no media inserted");
                            ComEventHandler.GetInstance(0).ThrowNewMediaInsertedEvent(null, this);
                            _NoMediaCounter = 5;
                            _Medias.Clear();
                        }
                        else // _NoMediaCounter == 5
                        {
                            _Log.Write("No Media");
                        }
                    }
                    else
                    {

                        // ManiInside counts reported media that are already cached. With cache
                        // A,B: reply A,C gives 1, below the reply length 2, so C is added. Reply A
                        // gives 1, equal to its length but below the cache count 2, so only a
                        // missing medium is logged. Reply A,B gives 2 and matches all. Reply C,D
                        // gives 0 and replaces the cache.
                        int ManiInside = 0;
                        _NoMediaCounter = 0;
                        foreach (Media aMedia in signal.Medias)
                        {
                            if (this._Medias.ContainsMedia(aMedia))
                            {
                                ManiInside++;
                            }
                        }
                        // An empty cache takes the whole reply and reports it, whatever ManiInside
                        // is.
                        if (this._Medias.Count == 0)
                        {
                            this._Log.Write("Found new media");
                            foreach (Media aMedia in signal.Medias)
                            {
                                _Medias.Add(aMedia);
                            }
                            ComEventHandler.GetInstance(0).ThrowNewMediaInsertedEvent(this._Medias, this);
                        }
                        else if (ManiInside > 0 && ManiInside < signal.Medias.Length)
                        {
                            this._Log.Write("Partial match, count = " + ManiInside);
                            foreach (Media aMedia in signal.Medias)
                            {
                                if (!this._Medias.ContainsMedia(aMedia))
                                {
                                    this._Medias.Add(aMedia);
                                }
                            }
                            ComEventHandler.GetInstance(0).ThrowNewMediaInsertedEvent(this._Medias, this);
                        }
                        else if (ManiInside > 0 && ManiInside < this._Medias.Count)
                        {
                            this._Log.Write("Partial match, one is missing");
                        }
                        else if (ManiInside == this._Medias.Count)
                        {
                            this._Log.Write("Found all, count = " + ManiInside);
                        }
                        else
                        {
                            this._Log.Write("None fitting found, count = " + ManiInside);
                            this._Medias.Clear();
                            foreach (Media aMedia in signal.Medias)
                            {
                                if (!this._Medias.ContainsMedia(aMedia))
                                {
                                    this._Medias.Add(aMedia);
                                }
                            }
                            ComEventHandler.GetInstance(0).ThrowNewMediaInsertedEvent(this._Medias, this);
                        }
                    }
                }
                if (_ScanActive)
                {
                    _SignalListOut.Add(new SignalMediaGetInfo());
                }
                else
                {
                    _Log.Write("Scan disabled");
                    // Abort with JobNotAborted marks the job Aborted and raises Finished, while
                    // AbortReason stays JobNotAborted.
                    Abort(JobAbortReason.JobNotAborted);
                }
            }

            // Marking the signal executed lets the base Execute move on to the newly queued
            // request; the base call then updates progress.
            _ActualSignal.State = Signal.SignalState.Executed;
            base.HandleReceivedSignal(command, frame);
            return true;
        }
        #endregion
    }
}

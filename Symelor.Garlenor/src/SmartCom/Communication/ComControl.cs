/*
 * Runs the job queue and connection state for one of two fixed communication channels. Callers
 * queue jobs with AddJob and call ExecuteJobs, which connects with the current configuration when
 * the channel is disconnected. Connect starts a background thread running ComControlThread and
 * subscribes to this channel's ComDataLink events. From then on the data-link callbacks drive the
 * state: a connected indication moves it to Connected, a disconnected one stops the thread and
 * ends in Disconnected, and each received signal goes to the job at the head of the queue.
 * Connection changes are passed to ConnectionEvent subscribers through EventThread.
 */
using System;
using System.Collections.Generic;

using System.Threading;

using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Jobs;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Security;
using System.Diagnostics;

namespace Symelor.Garlenor.SmartCom.Communication
{
    internal class ComControl
    {
        /// <summary>
        /// Not invoked directly here: SendConnectionEvent hands the handler, the instance index and
        /// the event args to a new EventThread.
        /// </summary>
        public event ConnectionEventDelegate ConnectionEvent;

        /// <summary>
        /// Init holds only while the constructor runs, which moves straight to Disconnected.
        /// Disconnected is the only state from which Connect proceeds.
        /// </summary>
        internal enum ComControlState
        {
            Init = 0,
            Disconnecting = 1,
            Disconnected = 2,
            Connecting = 3,
            Connected = 4
        };

        /// <summary>
        /// _JobList is created in the constructor and never replaced, so the null test never fails
        /// once construction is done. Count is read without the lock that AddJob and RemoveJob
        /// take.
        /// </summary>
        internal int PendingJobsNb
        {
            get { return (_JobList != null ? _JobList.Count : 0); }
        }

        internal ComControlState State
        {
            get { return _State; }
        }

        /// <summary>
        /// The head of the queue is the job being served: received signals go to it, and CancelJobs
        /// drains the queue through it. Returns null when the queue is empty.
        /// </summary>
        internal Job CurrentJob
        {
            get
            {
                Job job = null;
                lock(_JobList)
                {
                    if (_JobList.Count > 0)
                        job = _JobList[0];
                }
                return job;
            }
        }

        internal ConfigBase CurrentConfiguration
        {
            get { return _CurrentConfig; }
        }

        /// <summary>
        /// Delegates to the ComDataLink singleton for this instance index.
        /// </summary>
        internal ErZeQuattro CryptoContainer
        {
            get { return ComDataLink.GetInstance(_Instance).CryptoContainer; }
        }

        private ComControlState _State;

        private CollectionJob _JobList;

        private SystemLog _Log;

        /// <summary>
        /// Holds two instances, indexes 0 and 1, both created on the first GetInstance call.
        /// </summary>
        private static ComControl[] _This;

        /// <summary>
        /// Records whether the three ComDataLink handlers are attached. Connect attaches them only
        /// when this is false, and SendConnectionEvent detaches them when it reports Disconnected.
        /// </summary>
        bool _DataLinkEventHandlerRegistered;

        /// <summary>
        /// Carries the worker's settings (ThreadAlive, ListenOnly, Configuration) and its entry
        /// point. It is reused for every connection, while _ThreadCommunication is replaced.
        /// </summary>
        ComControlThread _ComControlThread;
        System.Threading.Thread _ThreadCommunication;

        int _Instance;

        ConfigBase _CurrentConfig;

        #region Static Members

        /// <summary>
        /// Builds both instances on the first call, whichever index is asked for. An index other
        /// than 0 or 1 throws IndexOutOfRangeException.
        /// </summary>
        internal static ComControl GetInstance(int instance = 0)
        {
            if (_This == null)
            {
                _This = new ComControl[2];
                for (int i = 0; i < 2; ++i)
                {
                    _This[i] = new ComControl(i);
                }
            }
            return _This[instance];
        }

        #endregion // Static Members

        #region Constructors

        /// <summary>
        /// Private, so instances come only from GetInstance. The instance ends up Disconnected with
        /// a USB configuration as its default, which lets ExecuteJobs connect without an earlier
        /// Connect call. No thread is started here.
        /// </summary>
        private ComControl(int instance)
        {
            _DataLinkEventHandlerRegistered = false;
            _JobList = new CollectionJob();
            _State = ComControlState.Init;
            _Instance = instance;
            _Log = new Control.SystemLog(_Instance, ToString());
            _Log.Write("created");
            _State = ComControlState.Init;
            ChangeState(ComControlState.Disconnected);
            
            _CurrentConfig = new ConfigUsb();

            _ComControlThread = new ComControlThread(_Instance);
        }

        #endregion // Constructors

        /// <summary>
        /// A job whose Build throws is aborted with ParameterError and is still appended to the
        /// queue. A SmartComException logs only its message, to both logs; any other exception logs
        /// the whole exception.
        /// </summary>
        internal void AddJob(Job job)
        {
            try
            {
                job.Build(_Instance);
            }
            catch (SmartComException smEx)
            {
                _Log.WriteError("Error while building a job: " + smEx.Message);
                SystemDebugLog.WriteLine("Error while building a job: " + smEx.Message);
                job.Abort(Job.JobAbortReason.ParameterError);
            }

            catch (Exception ex)
            {
                _Log.WriteException(ex);
                job.Abort(Job.JobAbortReason.ParameterError);
            }

            lock (_JobList)
            {
                _JobList.Add(job);
            }
        }

        /// <summary>
        /// Only starts a connection, using _CurrentConfig, and only when the state is Disconnected.
        /// In any other state it returns with no effect, and queued jobs stay queued.
        /// </summary>
        internal void ExecuteJobs()
        {
            if (_State == ComControlState.Disconnected)
            {
                Connect(_CurrentConfig);
            }
        }

        internal void CancelJobs()
        {
            // CurrentJob is read again on each pass, so the loop ends once the queue is empty.
            // Each job is removed before Cancel, so a signal that arrives later no longer finds it
            // at the head.
            for (Job job = CurrentJob; job != null; job = CurrentJob)
            {
                RemoveJob(job);

                job.Cancel();
            }
        }

        internal void RemoveJob(Job job)
        {
            lock (_JobList)
            {
                _JobList.Remove(job);
            }
        }

        /// <summary>
        /// Proceeds only from Disconnected; in any other state it just logs the state. The steps
        /// run in a fixed order: report Connecting, change state, store the profile, attach the
        /// data-link handlers, then start the worker. This order puts the handlers in place before
        /// the worker starts.
        /// </summary>
        internal void Connect(ConfigBase profile)
        {
            // Context checking
            if (_State == ComControlState.Disconnected)
            {
                // Status :
                _Log.Write("ComControl: Connecting");
                SendConnectionEvent(new ConnectionEventArgs(ConnectionEventTypes.Connecting));
                ChangeState(ComControlState.Connecting);

                _CurrentConfig = profile;

                // Some initializations:
                if (!_DataLinkEventHandlerRegistered)
                {
                    lock (this)
                    {
                        ComDataLink.GetInstance(_Instance).DataLinkConnected += dataLink_DataLinkConnected;
                        ComDataLink.GetInstance(_Instance).DataLinkDisconnected += dataLink_DataLinkDisconnected;
                        ComDataLink.GetInstance(_Instance).DataLinkSignalReceived += dataLink_DataLinkSignalReceived;
                        _DataLinkEventHandlerRegistered = true;
                    }
                }


                // Start communication Thread if needed:
                if (_ThreadCommunication != null && !_ThreadCommunication.IsAlive ) 
                    _ThreadCommunication = null;
                
                // If an earlier thread is still alive, it is kept and no new thread starts, so its
                // Configuration is not updated to profile.
                if (_ThreadCommunication == null)
                {
                    _Log.Write("Starting Thread");
                    // ThreadAlive is the flag that KillThread clears to ask the worker to stop.
                    // ListenOnly is reset to false each time a thread is started.
                    _ComControlThread.ThreadAlive = true;
                    _ComControlThread.ListenOnly = false;

                    _ComControlThread.Configuration = profile;

                    _ThreadCommunication = new Thread(new ThreadStart(_ComControlThread.Communcation));

                    _ThreadCommunication.Name = "SmartCom #" + _Instance.ToString("X");

                        // Marked as background, so a running worker does not keep the process
                        // alive at exit.
                        _ThreadCommunication.IsBackground = true;

                    _ThreadCommunication.Priority = ThreadPriority.AboveNormal;
                    _ThreadCommunication.Start();
                }
            }
            else
            {
                _Log.Write("Can't connect, State", _State.ToString());
            }
        }

        /// <summary>
        /// Only starts the disconnection. The state stays Disconnecting until the data link reports
        /// back through dataLink_DataLinkDisconnected. When the state is already Disconnected, the
        /// call sends the Disconnected event again; in Init or Disconnecting it only logs.
        /// </summary>
        internal void Disconnect()
        {

            ComControlState OldState = _State;

            // Context checking
            if (_State==ComControlState.Connecting || _State == ComControlState.Connected)
            {
                // Status :
                SendConnectionEvent(new ConnectionEventArgs(ConnectionEventTypes.Disconnecting));
                ChangeState(ComControlState.Disconnecting);

                // The second argument is true only when the state before this call was Connected,
                // not Connecting.
                ComDataLink.GetInstance(_Instance).Disconnect(ConnectionEventArgs.EventReason.NoReason, (OldState == ComControlState.Connected));

            }
            else
            {
                _Log.Write("Can't disconnect, State", _State.ToString());
                if (_State == ComControlState.Disconnected)
                {
                    SendConnectionEvent(new ConnectionEventArgs(ConnectionEventTypes.Disconnected));
                }

            }
        }

        /// <summary>
        /// Clears ThreadAlive, waits up to two seconds for the worker to return, and calls
        /// Thread.Abort if it has not returned. Any exception is logged and swallowed. The thread
        /// reference is cleared only when nothing threw; a dead thread left over is dropped by the
        /// next Connect.
        /// </summary>
        [DebuggerStepThrough]
        private void KillThread()
        {
            try
            {
                if (_ThreadCommunication != null)
                {
                    _Log.Write("Attempting to kill the thread...");
                    SystemDebugLog.WriteLine("Attempting to kill the thread...");

                    _ComControlThread.ThreadAlive = false;


                    if (!_ThreadCommunication.Join(new TimeSpan(0,0,2)))
                        _ThreadCommunication.Abort();

                    _ThreadCommunication = null;
                }
                else
                {
                    _Log.Write("There is no thread to kill!");
                    SystemDebugLog.WriteLine("ComControlThread can not be killed - it's not there");
                }

            }
            catch (Exception e)
            {
                SystemDebugLog.WriteLine(">>> Exception in KillThread: " + e.Message + "\n" + e.StackTrace);
            }

            SystemDebugLog.WriteLine("ComControlThread killed");
            _Log.Write("Finished.");
        }

        /// <summary>
        /// Logs every transition, including one to the same state. No transition is rejected here.
        /// </summary>
        internal void ChangeState(ComControlState newState)
        {
            _Log.WriteStateChange(_State.ToString(), newState.ToString());
            _State = newState;
        }

        /// <summary>
        /// When reporting Disconnected, it also detaches the three data-link handlers, so the next
        /// Connect attaches them again. Subscribers receive the instance index and the args.
        /// </summary>
        private void SendConnectionEvent(ConnectionEventArgs connectionEvent)
        {

            SystemDebugLog.WriteLine(">>> SendConnectionEvent event: " + connectionEvent.ConnectionState.ToString());

            if (connectionEvent.ConnectionState == ConnectionEventTypes.Disconnected && _DataLinkEventHandlerRegistered)
            {
                lock (this)
                {
                    ComDataLink.GetInstance(_Instance).DataLinkConnected -= dataLink_DataLinkConnected;
                    ComDataLink.GetInstance(_Instance).DataLinkDisconnected -= dataLink_DataLinkDisconnected;
                    ComDataLink.GetInstance(_Instance).DataLinkSignalReceived -= dataLink_DataLinkSignalReceived;
                    _DataLinkEventHandlerRegistered = false;
                }
            }

            if (ConnectionEvent != null)
            {
                SystemDebugLog.WriteLine("Send Connection Event");
                new EventThread(ConnectionEvent, new object[] { _Instance, connectionEvent });
            }
        }

        public override string ToString()
        {
            return "ComControl #0x" + _Instance.ToString("x");
        }

        /// <summary>
        /// Raised by ComDataLink. The state becomes Connected first, then the data link's args are
        /// passed on to subscribers unchanged.
        /// </summary>
        private void dataLink_DataLinkConnected(ConnectionEventArgs args)
        {
            _Log.Write("ComControl: Connected Ind");
            ChangeState(ComControlState.Connected);
            SendConnectionEvent(args);
        }

        /// <summary>
        /// Reports Disconnecting, stops the worker with KillThread, sets Disconnected, and then
        /// reports Disconnected. That last event also detaches the data-link handlers. KillThread
        /// can block this call for up to two seconds.
        /// </summary>
        void dataLink_DataLinkDisconnected(ConnectionEventArgs.EventReason reason)
        {
            _Log.Write("ComControl: Disconnected Ind, reason: " + reason.ToString());
            SystemDebugLog.WriteLine("ComControl: Disconnected Ind, reason: " + reason.ToString());
            ChangeState(ComControlState.Disconnecting);

            if (_State != ComControlState.Disconnected)
            {
                SendConnectionEvent(new ConnectionEventArgs(ConnectionEventTypes.Disconnecting, reason));

                KillThread();
                ChangeState(ComControlState.Disconnected);
                SendConnectionEvent(new ConnectionEventArgs(ConnectionEventTypes.Disconnected, reason));
            }
            else
            {
                SendConnectionEvent(new ConnectionEventArgs(ConnectionEventTypes.Disconnected, reason));
                _Log.Write("Finished.");
            }
        }

        /// <summary>
        /// Only the head job receives signals; when the queue is empty, the frame is dropped.
        /// Locking the job serializes this call with any other code that locks the same job.
        /// Exceptions map to abort reasons: remote-not-available and channel-closed become
        /// RemoteLoginFailed, access denied becomes RemoteAccessDenied, and anything else becomes
        /// AnyReason.
        /// </summary>
        private void dataLink_DataLinkSignalReceived(Signal.CommandCode command, byte[] frame)
        {
            Job job = CurrentJob;

            if (job != null)
            {
                try
                {
                    lock (job)
                    {
                        job.HandleReceivedSignal(command, frame);
                    }
                }
                catch (SmartComException scex)
                {
                    _Log.WriteException(scex);
                    _Log.Write("Exception during HandleReceivedSignal: aborting the job", scex.Message);

                    switch (scex.cause)
                    {
                        case SmartComException.ExceptionID.ComRemoteNotAvailable: job.Abort(Job.JobAbortReason.RemoteLoginFailed); break;
                        case SmartComException.ExceptionID.ComAccessDenied: job.Abort(Job.JobAbortReason.RemoteAccessDenied); break;
                        case SmartComException.ExceptionID.ComChannelClosed: job.Abort(Job.JobAbortReason.RemoteLoginFailed); break;
                        default: job.Abort(Job.JobAbortReason.AnyReason); break;
                    }
                }
                catch (Exception ex)
                {
                    _Log.WriteException(ex);
                    SystemDebugLog.WriteLine("Exception in dataLink_DataLinkSignalReceived: " + ex.Message);
                    job.Abort(Job.JobAbortReason.AnyReason);

                }
            }
        }
    } // class ComControl
}

using System;
using System.Threading;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Jobs;

namespace Symelor.Garlenor.SmartCom.Communication
{
    /// <summary>
    /// Thread for communication. Runs always when instance of ComControlThread is
    /// running and listens to commands. Only one thread is allowed at a time (singleton).
    /// </summary>
    class ComControlThread
    {
        // Variables:

        // Time the variable _ThreadAlive is checked again
        private int _SleepBusyTime;
        private int _SleepIdleTime;

        private const int SleepBusyTimeCF = 1000;
        private const int SleepBusyTimeSerial = 1;

        private const int SleepIdleTimeCF = 1000;
        private const int SleepIdleTimeSerial = 500;

        // Singleton instance
        private int _Instance;

        // True, if thread is alive. False, if its about to stop.
        private volatile bool _ThreadAlive;

        // Only listens without transmitting
        private volatile bool _ListenOnly;

        // Log instance
        private volatile SystemLog _Log;

        // Configuration of the COM Port
        private volatile ConfigBase _Config;

        /// <summary>
        /// Represents if thread is alive. Thread will stop cleanly if its set to false.
        /// </summary>
        internal bool ThreadAlive
        {
            get { return _ThreadAlive; }
            set { _ThreadAlive = value; }
        }

        internal ConfigBase Configuration
        {
            get { return _Config; }
            set { _Config = value; }
        }

        internal bool ListenOnly
        {
            get { return _ListenOnly; }
            set { _ListenOnly = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal ComControlThread(int instance)
        {
            // Starts as true, so the loop runs until someone sets ThreadAlive to false.
            _ThreadAlive = true;
            _Instance = instance;
            _Log = new SystemLog(instance, this.ToString());
        }

        /// <summary>
        /// Returns the name of the class
        /// </summary>
        /// <returns>Name of the instance</returns>
        public override string ToString()
        {
            // Instance is printed in hex, e.g. instance 26 gives "ComControlThread #0x1a".
            return "ComControlThread #0x" + this._Instance.ToString("x");
        }

        /// <summary>
        /// Main method. Executes jobs in ComControl.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute]
        internal void Communcation()
        {
            _Log.Write("ComThread started, trying to connect");

            // set variables
            if (_Config.GetType() == typeof(ConfigCF))
            {
                _SleepBusyTime = SleepBusyTimeCF;
                _SleepIdleTime = SleepIdleTimeCF;
            }
            else
            {
                _SleepBusyTime = SleepBusyTimeSerial;
                _SleepIdleTime = SleepIdleTimeSerial;
            }

            if (_ListenOnly)
            {
                // start listening
                try
                {
                    // In listen-only mode no connect is attempted and no wait for the Connected
                    // state happens; any failure to start listening marks the link Disconnected
                    // and ends the thread without cancelling queued jobs.
                    ComDataLink.GetInstance(_Instance).Listen();
                }
                catch
                {
                    ComControl.GetInstance(_Instance).ChangeState(ComControl.ComControlState.Disconnected);
                    return;
                }
            }
            else
            {
                // establish the connection
                try
                {
                    // throws an exception if it does not succeed
                    ComDataLink.GetInstance(_Instance).Connect(_Config);
                }
                catch (System.Threading.ThreadAbortException e)
                {
                    _Log.WriteException(e);
                    // A thread abort during connect cancels pending jobs instead of changing the
                    // state, so queued jobs are not left waiting on a thread that is gone.
                    ComControl.GetInstance(_Instance).CancelJobs();
                    return;
                }
                catch (System.Exception e)
                {
                    _Log.WriteException(e);
                    ComControl.GetInstance(_Instance).ChangeState(ComControl.ComControlState.Disconnected);
                    return;
                }

                // wait until the connection is up
                while (ComControl.GetInstance(_Instance).State != ComControl.ComControlState.Connected
                    && _ThreadAlive)
                {
                    // Polls every 10 ms; clearing ThreadAlive ends the wait even if the link never
                    // reports Connected, and the job loop below is then skipped.
                    Thread.Sleep(10);
                }

                if (ComControl.GetInstance(_Instance).State == ComControl.ComControlState.Connected)
                {
                    _Log.Write("ComThread: connected");
                }
            }

            bool runWithoutWaiting = false;

            Job currentJob = null;

            while (_ThreadAlive)
            {
                currentJob = ComControl.GetInstance(_Instance).CurrentJob;

                // run something if there is something to do
                if (currentJob != null)
                {
                    // Locks the job itself, so other code locking the same job object waits while
                    // Execute runs. A job whose Execute returns false stays in the queue and is
                    // run again on the next pass.
                    lock (currentJob)
                    {
                        // run the job and remove it when it's done

                        if (currentJob.Execute())
                        {
                            ComControl.GetInstance(_Instance).RemoveJob(currentJob);
                        }
                    }

                    runWithoutWaiting = true;
                }
                else
                    runWithoutWaiting = false;
                
                // sleep because of the system workload
                if (runWithoutWaiting)
                    Thread.Sleep(_SleepBusyTime);
                else
                    Thread.Sleep(_SleepIdleTime);
            }

            _Log.Write("ComThread about to finish, killing pending jobs.");

            // Runs on every clean stop, including listen-only mode, so no job stays pending once
            // the loop ends.
            ComControl.GetInstance(_Instance).CancelJobs();
            _Log.Write("ComThread finished, disconnected.");
        }
    }
}

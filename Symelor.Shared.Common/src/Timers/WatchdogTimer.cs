#region

using System;

using System.Timers;

#endregion

namespace Symelor.Shared.Common.Timers
    {
    /// <summary>
    /// Provides a means to track events and generate an event in the event the timeout
    /// is not confirmed via <see cref="Reset"/>. The timeout value is passed to the constructor.
    /// </summary>
    public class WatchdogTimer : IDisposable
        {
        private Timer _timer;
        private bool _disposed;

        /// <summary>
        /// Event is generated at the expiration of the configurable timeout if <see cref="Reset"/>
        /// is not called. The event is invoked on a different thread.
        /// </summary>
        public event ElapsedEventHandler Elapsed
            {
            // Each handler goes on ElapsedBackup, and on the live timer if there is one, so
            // CreateTimer can attach it to a new timer after Stop.
            add
                {
                lock( TimerLock )
                    {
                    if( _timer != null )
                        {
                        _timer.Elapsed += value;
                        }
                    ElapsedBackup += value;
                    }
                }
            remove
                {
                lock( TimerLock )
                    {
                    if( _timer != null )
                        {
                        _timer.Elapsed -= value;
                        }
                    ElapsedBackup -= value;
                    }
                }
            }

        private event ElapsedEventHandler ElapsedBackup;
        private TimeSpan Timeout { get; set; }
        /// <summary>
        /// Assigned before CreateTimer runs, because CreateTimer locks on it.
        /// </summary>
        private object TimerLock { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="timeout">Specifies the elapsed time before the <see cref="Elapsed"/> event is raised
        /// unless <see cref="Reset"/> is called.</param>
        public WatchdogTimer( TimeSpan timeout )
            {
            Timeout = timeout;
            TimerLock = new Object();
            // The countdown starts here because CreateTimer enables the timer, so Start is not
            // needed after construction.
            CreateTimer();
            }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="timeoutTicks">Specifies the elapsed time (in TimeSpan ticks) before the <see cref="Elapsed"/> event is raised unless
        /// <see cref="Reset"/> is called.</param>
        public WatchdogTimer( Int64 timeoutTicks ) : this( new TimeSpan( timeoutTicks ) )
            {
            // call to the other ctor
            }

        /// <summary>
        /// Called at regular intervals before the configured timeout to indicate process
        /// watchdog timer has been satisfied.
        /// </summary>
        public void Reset()
            {
            try
                {
                lock( TimerLock )
                    {
                    if( _timer != null )
                        {
                        // Assigning Interval restarts a running timer's countdown from the full
                        // timeout.
                        _timer.Interval = Timeout.TotalMilliseconds;
                        }
                    }
                }
            catch( ObjectDisposedException )
                {
                // just eat it; should only occur during application shut down
                }
            catch( NullReferenceException )
                {
                // ibid
                }
            }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        public void Start()
            {
            lock( TimerLock )
                {
                if( _timer == null )
                    {
                    // Start after Stop builds a new timer, which begins counting at once and gets
                    // the handlers back from ElapsedBackup.
                    CreateTimer();
                    }

                if( _timer != null )
                    {
                    _timer.Start();
                    }
                }
            }

        /// <summary>
        /// Stops timer.
        /// </summary>
        public void Stop()
            {
            lock( TimerLock )
                {
                if( _timer != null )
                    {
                    _timer.Stop();
                    // Handlers are detached before disposal, and _timer is set to null so Reset
                    // and Start see the stopped state.
                    _timer.Elapsed -= ElapsedBackup;
                    _timer.Dispose();
                    _timer = null;
                    }
                }
            }

        /// <summary>
        /// IDispose.
        /// </summary>
        public void Dispose()
            {
            Dispose( true );
            GC.SuppressFinalize( this );
            }

        /// <summary>
        /// Re-constructs the <see cref="System.Timers.Timer"/>.
        /// </summary>
        private void CreateTimer()
            {
            // Monitor locks are re-entrant, so calling this from Start while it holds TimerLock
            // does not deadlock.
            lock( TimerLock )
                {
                _timer = new System.Timers.Timer
                    {
                    Interval = Timeout.TotalMilliseconds,
                    Enabled = true,
                    AutoReset = false,
                    };

                _timer.Elapsed += ElapsedBackup;
                }
            }

        /// <summary>
        /// Stops the timer and signals disposed.
        /// </summary>
        /// <param name="dispose">Indicates whether to cleanup managed members.</param>
        private void Dispose( Boolean dispose )
            {
            if( !_disposed )
                {
                if( dispose )
                    {
                    // Only an explicit Dispose stops the timer, and the flag makes repeat calls do
                    // nothing.
                    Stop();
                    _disposed = true;
                    }
                }
            }
        }
    }

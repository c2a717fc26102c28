/*
 * Manages a connection to a reader whose frames are handled by LegicAdvant2000FrameHandler, and
 * turns driver state changes and command results into a ConnectionState and an UnlockState. When
 * the driver reports Opened, an unlock command runs asynchronously. Its result sets UnlockState,
 * raises PasswordProtectionStateEstablished and, unless the module is locked, queues a start-up
 * job that reads and rewrites the master timeout and RFID options and reads the system versions.
 * Only a successful version read sets State to Connected in this class. The public SetPassword,
 * Unlock and Lock calls are serialised on BelreTixLock and wait for a single-task job to finish.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Enumerations;
using Symelor.Garlenor.LegicAdvant2000;
using Symelor.Garlenor.LegicAdvant2000.Commands;
using Symelor.Garlenor.LegicAdvant2000.Enums;
using Symelor.Garlenor.LegicAdvant2000.Tasks;
using Symelor.Shared.Common.Extensions;
using Symelor.Shared.Communication.BatchProcessing;
using Symelor.Shared.Communication.Connection;
using Symelor.Shared.Communication.Framing;
using Symelor.Shared.Drivers;
using EventArgs = Symelor.Shared.Common.EventArgs<Symelor.Shared.Common.Processing.ProcessResult>;

namespace Symelor.Garlenor.BelreTix.Connection
{
    public class BelreTixConnection : DeviceConnection
    {
        #region Fields

        /// <summary>
        /// Shared by every public password operation through BelreTixLock; callers outside the
        /// class can lock the same object to keep their own command sequences from interleaving
        /// with these.
        /// </summary>
        private object _BelreTixLock = new object();
        private SystemVersions _SystemVersions;

        #endregion

        #region Constructors

        /// <summary>
        /// The frame handler wraps the device, and the 16-second Timeout is handed to the base
        /// class as the connection's default.
        /// </summary>
        public BelreTixConnection(IDevice device)
            : base(new LegicAdvant2000FrameHandler(device), Timeout)
        {
            // Both framing flags are combined, so the handler uses them together rather than
            // choosing one.
            FrameHandler.FrameControlling = FrameControlling.InternetFramingSts | FrameControlling.Binary;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes BelreTixLock and then calls SetPassword, which takes the same lock again; C# lock
        /// is re-entrant on the same thread, so this does not deadlock.
        /// </summary>
        public void ResetPassword()
        {
            lock (BelreTixLock)
            {
                SetPassword(new List<byte> { 0x00, 0x00, 0x00, 0x00 });
            }
        }

        /// <summary>
        /// Sends the password only while State is Connected or Detected; in any other state it
        /// returns without sending anything. It waits up to 5 seconds for the job. A successful
        /// result with any of the three PasswordState values returns normally. A failure whose
        /// status reports SmLocked throws. Any other outcome also returns without an error, so
        /// callers cannot tell a timeout from success.
        /// </summary>
        public void SetPassword(List<byte> password)
        {
            lock (BelreTixLock)
            {
                if (State == ConnectionState.Connected || State == ConnectionState.Detected)
                {
                    SetPasswordCommand setPasswordCommand = new SetPasswordCommand(password);
                    Job job = new Job(this);
                    job.AddTask(setPasswordCommand);
                    job.ExecuteSynchronized(new TimeSpan(0, 0, 0, 5));

                    if (setPasswordCommand.BatchResult == Shared.Common.Processing.ProcessResult.Succeeded
                        && setPasswordCommand.CommandResultValue.Result == PasswordState.Initialized)
                    {
                        return;
                    }

                    if (setPasswordCommand.BatchResult == Shared.Common.Processing.ProcessResult.Succeeded
                        && setPasswordCommand.CommandResultValue.Result == PasswordState.Uninitialized)
                    {
                        return;
                    }

                    if (setPasswordCommand.BatchResult == Shared.Common.Processing.ProcessResult.Succeeded
                        && setPasswordCommand.CommandResultValue.Result == PasswordState.Disabled)
                    {
                        return;
                    }

                    if (setPasswordCommand.BatchResult == Shared.Common.Processing.ProcessResult.Failed
                        && setPasswordCommand.Status != null
                        && setPasswordCommand.Status.SmState == SmState.SmLocked)
                    {
                        throw new Exception("SmLocked");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the new UnlockState and also stores it in the property. Example: a successful
        /// reply of TemporarilyBlocked counts as Locked and still queues the start-up job. A failed
        /// reply with SmLocked gives SmLocked and no start-up job. A wrong State, or any other
        /// result, gives ProcessFailed.
        /// </summary>
        public UnlockState Unlock(List<byte> password)
        {
            lock (BelreTixLock)
            {
                if (State == ConnectionState.Connected || State == ConnectionState.Detected)
                {
                    UnlockCommand unlockCommand = new UnlockCommand(password);
                    Job job = new Job(this);
                    job.AddTask(unlockCommand);
                    job.ExecuteSynchronized(new TimeSpan(0, 0, 0, 5));

                    if (unlockCommand.BatchResult == Shared.Common.Processing.ProcessResult.Succeeded
                        && unlockCommand.CommandResultValue.Result == PasswordUnlockState.ValidPassword)
                    {
                        // The start-up job only runs after the device has answered the unlock,
                        // whether the password was valid or not. Execute queues it asynchronously,
                        // so it may still be running when this method returns.
                        ExecuteFirstJob();
                        UnlockState = UnlockState.Unlocked;
                        return UnlockState;
                    }

                    if (unlockCommand.BatchResult == Shared.Common.Processing.ProcessResult.Succeeded
                        && (unlockCommand.CommandResultValue.Result == PasswordUnlockState.InvalidPassword
                        || unlockCommand.CommandResultValue.Result == PasswordUnlockState.TemporarilyBlocked))
                    {
                        ExecuteFirstJob();
                        UnlockState = UnlockState.Locked;
                        return UnlockState;
                    }

                    if (unlockCommand.BatchResult == Shared.Common.Processing.ProcessResult.Failed
                        && unlockCommand.Status != null
                        && unlockCommand.Status.SmState == SmState.SmLocked)
                    {
                        UnlockState = UnlockState.SmLocked;
                        return UnlockState;
                    }
                }

                UnlockState = UnlockState.ProcessFailed;
                return UnlockState;
            }
        }

        /// <summary>
        /// Unlike SetPassword and Unlock, this does not check State, and it waits up to the full
        /// 16-second Timeout. No outcome here changes UnlockState or throws.
        /// </summary>
        public void Lock()
        {
            lock (BelreTixLock)
            {
                LockCommand lockCommand = new LockCommand();
                Job job = new Job(this);
                job.AddTask(lockCommand);
                job.ExecuteSynchronized(Timeout);

                if (lockCommand.BatchResult == Shared.Common.Processing.ProcessResult.Succeeded
                    && (lockCommand.CommandResultValue.Result == PasswordLockState.Disabled
                    || lockCommand.CommandResultValue.Result == PasswordLockState.Enabled))
                {
                    return;
                }

                if (lockCommand.BatchResult == Shared.Common.Processing.ProcessResult.Failed
                    && lockCommand.Status != null)
                {
                    SmState smState = lockCommand.Status.SmState;
                }
            }
        }

        /// <summary>
        /// The idle command is sent only from the Connected state and is given at most 1 second.
        /// The base disconnect runs whether or not the idle command finishes.
        /// </summary>
        public override void Disconnect()
        {
            if (State == ConnectionState.Connected)
            {
                IdleCommand idleCommand = new IdleCommand(false);
                Job job = new Job(this);
                job.AddTask(idleCommand);
                job.ExecuteSynchronized(new TimeSpan(0, 0, 0, 1));
            }

            base.Disconnect();
        }

        /// <summary>
        /// Detected maps to Detected, while the driver's Connected, Failed and Closed states all
        /// map to Closed. The connection reaches Connected only later, through
        /// OnGetVersionsTaskExecuted.
        /// </summary>
        protected override void OnDeviceDriverStateChanged(object sender, DeviceDriverStateEventArgs e)
        {
            if (e.DeviceDriverState == DeviceDriverState.Opened)
            {
                // The handler is attached before the job starts, so the asynchronous result cannot
                // be missed. OnUnlockCommandExecuted detaches it again.
                UnlockCommand unlockCommand = new UnlockCommand(new byte[] { 0x00, 0x00, 0x00, 0x00 });
                unlockCommand.Executed += OnUnlockCommandExecuted;

                Job job = new Job(this);
                job.AddTask(unlockCommand);
                job.Execute();
            }
            else if (e.DeviceDriverState == DeviceDriverState.Detected)
            {
                State = ConnectionState.Detected;
            }
            else if (e.DeviceDriverState == DeviceDriverState.Connected)
            {
                State = ConnectionState.Closed;
            }
            else if (e.DeviceDriverState == DeviceDriverState.Failed)
            {
                State = ConnectionState.Closed;
            }
            else if (e.DeviceDriverState == DeviceDriverState.Closed)
            {
                State = ConnectionState.Closed;
            }
        }

        /// <summary>
        /// Queues one asynchronous job whose tasks run in the order they are added: idle, read
        /// master timeout, read RFID options, then read versions. Each read task reports through
        /// its own Executed handler. Two of those handlers queue further jobs that write settings
        /// back.
        /// </summary>
        private void ExecuteFirstJob()
        {
            GetParameterMasterTimeoutTask getMasterTimeoutTask = new GetParameterMasterTimeoutTask();
            getMasterTimeoutTask.Executed += OnGetMasterTimeoutTaskExecuted;

            GetParameterRfidOptionsTask getParameterRfidOptionsTask = new GetParameterRfidOptionsTask();
            getParameterRfidOptionsTask.Executed += OnGetParameterRfidOptionsTaskExecuted;

            Job job = new Job(this);
            job.AddTask(new IdleCommand(false));
            job.AddTask(getMasterTimeoutTask);
            job.AddTask(getParameterRfidOptionsTask);

            GetVersionsTask getVersionsTask = new GetVersionsTask();
            getVersionsTask.Executed += OnGetVersionsTaskExecuted;
            job.AddTask(getVersionsTask);

            job.Execute();
        }

        #endregion

        #region Events

        /// <summary>
        /// The add accessor removes the handler before adding it, so subscribing twice still
        /// registers it only once. It then calls Notify with the current UnlockState right away, so
        /// a late subscriber still learns a state that was set before it subscribed.
        /// </summary>
        public event EventHandler<Shared.Common.EventArgs<UnlockState>> PasswordProtectionStateEstablished
        {
            add
            {
                PasswordProtectionStateEstablishedInternal -= value;
                PasswordProtectionStateEstablishedInternal += value;
                PasswordProtectionStateEstablishedInternal.Notify(this, new Shared.Common.EventArgs<UnlockState>(UnlockState));
            }

            remove { PasswordProtectionStateEstablishedInternal -= value; }
        }

        private event EventHandler<Shared.Common.EventArgs<UnlockState>> PasswordProtectionStateEstablishedInternal;

        /// <summary>
        /// Reads the outcome from e.Data. Both password answers lead to ExecuteFirstJob and an
        /// event, and SmLocked only to an event. Any other failure leaves UnlockState unchanged,
        /// raises no event and starts no start-up job, so State stays as the driver last set it.
        /// </summary>
        private void OnUnlockCommandExecuted(object sender, EventArgs e)
        {
            UnlockCommand unlockCommand = sender as UnlockCommand;

            if (unlockCommand != null)
            {
                unlockCommand.Executed -= OnUnlockCommandExecuted;

                if (e.Data == Shared.Common.Processing.ProcessResult.Succeeded
                    && unlockCommand.CommandResultValue.Result == PasswordUnlockState.ValidPassword)
                {
                    ExecuteFirstJob();
                    UnlockState = UnlockState.Unlocked;
                    PasswordProtectionStateEstablishedInternal.Notify(this, new Shared.Common.EventArgs<UnlockState>(UnlockState));
                    return;
                }

                if (e.Data == Shared.Common.Processing.ProcessResult.Succeeded
                    && (unlockCommand.CommandResultValue.Result == PasswordUnlockState.InvalidPassword
                    || unlockCommand.CommandResultValue.Result == PasswordUnlockState.TemporarilyBlocked))
                {
                    ExecuteFirstJob();
                    UnlockState = UnlockState.Locked;
                    PasswordProtectionStateEstablishedInternal.Notify(this, new Shared.Common.EventArgs<UnlockState>(UnlockState));
                    return;
                }

                if (e.Data == Shared.Common.Processing.ProcessResult.Failed
                    && unlockCommand.Status != null
                    && unlockCommand.Status.SmState == SmState.SmLocked)
                {
                    UnlockState = UnlockState.SmLocked;
                    PasswordProtectionStateEstablishedInternal.Notify(this, new Shared.Common.EventArgs<UnlockState>(UnlockState));
                    return;
                }
            }
        }

        /// <summary>
        /// State becomes Connected whenever the version read succeeds, even if no usable versions
        /// came back. In that case SystemVersions keeps its previous value.
        /// </summary>
        private void OnGetVersionsTaskExecuted(object sender, EventArgs e)
        {
            GetVersionsTask getVersionsTask = sender as GetVersionsTask;

            if (getVersionsTask != null)
            {
                getVersionsTask.Executed -= OnGetVersionsTaskExecuted;

                if (e.Data == Shared.Common.Processing.ProcessResult.Succeeded)
                {
                    SystemVersions systemVersions = getVersionsTask.TaskResultValue;

                    // The SoftwareVersion check is required, because the SystemVersions setter
                    // calls ToString on it.
                    if (systemVersions != null && systemVersions.SoftwareVersion != null)
                    {
                        SystemVersions = systemVersions;
                    }

                    State = ConnectionState.Connected;
                }
            }
        }

        /// <summary>
        /// Rewrites the master timeout only when the read succeeded and the value is below 12
        /// hours. For example, 30 minutes triggers SetParameterMasterTimeoutTask, while exactly 12
        /// hours leaves the setting as it is. The write task takes no argument here.
        /// </summary>
        private void OnGetMasterTimeoutTaskExecuted(object sender, EventArgs e)
        {
            GetParameterMasterTimeoutTask getParameterMasterTimeoutTask = sender as GetParameterMasterTimeoutTask;

            if (getParameterMasterTimeoutTask != null)
            {
                getParameterMasterTimeoutTask.Executed -= OnGetMasterTimeoutTaskExecuted;

                if (getParameterMasterTimeoutTask.BatchResult == Shared.Common.Processing.ProcessResult.Succeeded
                    && getParameterMasterTimeoutTask.TaskResultValue != null
                    && getParameterMasterTimeoutTask.TaskResultValue.Timeout < new TimeSpan(12, 0, 0))
                {
                    Job job = new Job(this);
                    job.AddTask(new SetParameterMasterTimeoutTask());
                    job.Execute();
                }
            }
        }

        /// <summary>
        /// Starts from the options read from the device, so settings not touched below are written
        /// back unchanged.
        /// </summary>
        private void OnGetParameterRfidOptionsTaskExecuted(object sender, EventArgs e)
        {
            GetParameterRfidOptionsTask getParameterRfidOptionsTask = sender as GetParameterRfidOptionsTask;

            if (getParameterRfidOptionsTask != null)
            {
                getParameterRfidOptionsTask.Executed -= OnGetParameterRfidOptionsTaskExecuted;

                if (getParameterRfidOptionsTask.BatchResult == Shared.Common.Processing.ProcessResult.Succeeded
                    && getParameterRfidOptionsTask.TaskResultValue != null)
                {
                    RfidOptions rfidOptions = getParameterRfidOptionsTask.TaskResultValue;

                    // Turns LEGIC RF on, adds the 28ppU amplitude modulation flag to both ISO
                    // configurations without clearing other flags, and turns reduced power off.
                    rfidOptions.IsLegicRfEnabled = true;
                    rfidOptions.Iso14443AConfiguration |= Iso14443AConfiguration.AmplitudeModulation28ppU;
                    rfidOptions.Iso15693Configuration |= Iso15693Configuration.AmplitudeModulation28ppU;
                    rfidOptions.OtherRfConfiguration |= OtherRfConfiguration.None;
                    rfidOptions.IsReducedPower = false;

                    Job job = new Job(this);
                    job.AddTask(new SetParameterRfidOptionsTask(rfidOptions));
                    job.Execute();
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new 16-second TimeSpan on each read. It is used for the base connection and for
        /// Lock.
        /// </summary>
        public static TimeSpan Timeout
        {
            get
            {
                return new TimeSpan(0, 0, 0, 16);
            }
        }

        public object BelreTixLock
        {
            get
            {
                return _BelreTixLock;
            }
        }

        /// <summary>
        /// Set only by Unlock and OnUnlockCommandExecuted. It is reported to subscribers through
        /// PasswordProtectionStateEstablished.
        /// </summary>
        public UnlockState UnlockState { get; private set; }

        /// <summary>
        /// The setter also updates DeviceFirmware from the software version's text, so the value
        /// assigned must have a non-null SoftwareVersion.
        /// </summary>
        public SystemVersions SystemVersions
        {
            get
            {
                return _SystemVersions;
            }
            private set
            {
                _SystemVersions = value;
                DeviceFirmware = _SystemVersions.SoftwareVersion.ToString();
            }
        }

        #endregion
    }
}

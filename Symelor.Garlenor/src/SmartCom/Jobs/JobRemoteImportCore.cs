/*
 * Runs a remote import from an actuator as a job. Build queues a start signal carrying the file
 * type and keyplan, and HandleReceivedSignal then processes each reply: the start status,
 * time-shift and progress indications, file-exists prompts, the finished result and file
 * information. Replies that need an answer from the user go out as events, and the answers come
 * back through FileExitsResponse or ActuatorTimeShiftResponse, which queue signals on
 * _SignalListOut. _KeepJobAlive is set in Build and is cleared on the finished indication or in
 * HandleErrorCode, which maps remote status codes to abort reasons.
 */
using System;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Data;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    internal class JobRemoteImportCore : JobRemoteActuator
    {
        private enumFILETYPE _FileType;
        private string _Keyplan;
        private bool _OverwriteExisting;  // used if jb uses asynchronous overwrite response
        /// <summary>
        /// Stays null until a CommandFileFind reply arrives, and FileInfo exposes it to callers.
        /// </summary>
        private PDFileInfo _FileInfo;

        public event FileExistsDelegate FileExits;

        internal PDFileInfo FileInfo
        {
            get { return _FileInfo; }
        }

        public JobRemoteImportCore(string keyplan, enumFILETYPE fileType, bool overwrite)
        {
            _Keyplan = keyplan;
            _FileType = fileType;
            _OverwriteExisting = overwrite;
            _FileInfo = null;
        }

        internal override void Build(int instance)
        {
            base.Build(instance);

            _Log.Write("Import Filetype", _FileType.ToString());

            // The start signal is only queued here; its reply comes back later through
            // HandleReceivedSignal as CommandImportStart.
            SignalRemoteImportStart s = new SignalRemoteImportStart();
            s.FileType = (byte) _FileType;
            s.Keyplan = _Keyplan;

            _SignalListOut.Add(s);

            _KeepJobAlive = true; // other jobs can terminate the actuator job (status monitors). In this case a cancel request is set! 
        }

        internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
        {
            switch (command)
            {
                case Signal.CommandCode.CommandImportStart:
                {
                    // A non-OK status ends the job through HandleErrorCode and returns false,
                    // which skips the Executed mark at the end.
                    SignalRemoteImportStart cmd = new SignalRemoteImportStart(frame);

                    if (cmd.Status != Signal.CommandState.StatusOK)
                    {
                        _Log.Write("PD rejected execution: " + cmd.Status);
                        HandleErrorCode((ushort) cmd.Status);
                        return false;
                    }

                    _Log.Write("Reading out actuator started!");
                    break;
                }
                case Signal.CommandCode.CommandTimeShiftInd:
                {
                    _Log.Write("Time-Shift in actuator must be handled");

                    SignalRemoteTimeShiftInd cmd = new SignalRemoteTimeShiftInd(frame);
                    // Hands the actuator time to listeners; their decision returns through
                    // ActuatorTimeShiftResponse, which queues the reply signal.
                    ShotActuatorTimeShiftEvent(cmd.ActuatorTime);
                    break;
                }
                case Signal.CommandCode.CommandProgressInd:
                {
                    SignalRemoteProgressInd cmd = new SignalRemoteProgressInd(frame);

                    // For example, actuator progress 0 gives 10, 50 gives 10 + 40 = 50 and 100
                    // gives 90; the cast truncates, so a progress of 1 gives 10.8 and then 10.
                    int progress = (int) (10 + (cmd.Progress*0.8)); // keep the 10% from start and finish at 90% and use the actuator progress for the remaining 80

                    _Log.Write("Actuator import Progress", progress);
                    ShotProgressIndicationEvent(progress);
                    break;
                }
                case Signal.CommandCode.CommandFileExistsInd:
                {
                    // When overwrite is preset, the reply goes out at once and no event is raised;
                    // otherwise the job waits until FileExitsResponse queues the answer.
                    if (_OverwriteExisting)
                    {
                        _Log.Write("Overwrite the file");
                        _SignalListOut.Add(new SignalRemoteFileExistsInd(true));
                        // overwrite
                    }
                    else
                    {
                        _Log.Write("Ask if file shall be overwritten");
                        // ask
                        SignalRemoteFileExistsInd cmd = new SignalRemoteFileExistsInd(frame);
                        FileExits(new ActuatorFileExistsEventArgs(cmd.FileName, _FileType, _Keyplan), this);
                    }

                    break;
                }
                case Signal.CommandCode.CommandFinishedInd:
                {
                    // Cleared first so the job can end whether the result is success or an error.
                    _KeepJobAlive = false;

                    SignalRemoteFinishedInd cmd = new SignalRemoteFinishedInd(frame);

                    ShotProgressIndicationEvent(100);

                    if (cmd.Result == (ushort) Signal.CommandState.StatusOK)
                    {
                        _Log.Write("Actuator read out");

                        // JobNotAborted ends the job through Abort while reporting a normal
                        // finish.
                        Abort(Job.JobAbortReason.JobNotAborted);
                    }
                    else
                    {
                        _Log.WriteError("Error while reading out Actuator, Code: 0x" + cmd.Result.ToString("X"));

                        HandleErrorCode(cmd.Result);
                    }
                    break;
                }

                case Signal.CommandCode.CommandFileFind:
                {
                    SignalFileFind cmd = new SignalFileFind();
                    cmd.HandleReturn(frame);

                    _Log.Write("File info received", cmd.FileInfo.ToString());
                    _FileInfo = cmd.FileInfo;

                    break;
                }
            }

            // Reached by every command that does not return early, including any command not
            // listed in the switch, which is therefore marked Executed and accepted with true.
            _ActualSignal.State = Signal.SignalState.Executed;

            return true;
        }

        public override string ToString()
        {
            return "JobRemoteImportCore";
        }

        /// <summary>
        /// Completes the event-driven file-exists path by queuing the user's choice as the reply to
        /// the actuator.
        /// </summary>
        public void FileExitsResponse(bool overwrite)
        {
            _SignalListOut.Add(new SignalRemoteFileExistsInd(overwrite));
        }

        public override void ActuatorTimeShiftResponse(bool setTime, DateTime time)
        {
            _SignalListOut.Add(new SignalRemoteTimeShiftInd(setTime, time));
        }

        private void HandleErrorCode(ushort code)
        {
            // I/O errors and corrupt files both become FileError, and any unlisted code becomes
            // AnyReason.
            switch ((Signal.CommandState) code)
            {
                case Signal.CommandState.StatusNoCfCardInserted:
                    Abort(Job.JobAbortReason.NoCfCardInserted);
                    break;
                case Signal.CommandState.StatusWrongCfCardInserted:
                    Abort(Job.JobAbortReason.InvalidCfCardInserted);
                    break;
                case Signal.CommandState.StatusBusy:
                    Abort(Job.JobAbortReason.Busy);
                    break;
                case Signal.CommandState.StatusRemoteLoginFailed:
                    Abort(Job.JobAbortReason.RemoteLoginFailed);
                    break;
                case Signal.CommandState.StatusIncompatibleHardware:
                    Abort(Job.JobAbortReason.IncompatibleHardware);
                    break;
                case Signal.CommandState.StatusRemoteCommunicationError:
                    Abort(Job.JobAbortReason.RemoteCommunicationError);
                    break;
                case Signal.CommandState.StatusRemoteFileIoError:
                    Abort(Job.JobAbortReason.FileError);
                    break;
                case Signal.CommandState.StatusRemoteFileCorrupt:
                    Abort(Job.JobAbortReason.FileError);
                    break;
                case Signal.CommandState.StatusCanceled:
                    Abort(Job.JobAbortReason.JobCanceled);
                    break;
                case Signal.CommandState.StatusRemoteDataNotFound:
                    Abort(Job.JobAbortReason.RemoteDataNotFound);
                    break;
                case Signal.CommandState.StatusOldElostarNotAvailable:
                    Abort(Job.JobAbortReason.ElostarNotAvailable);
                    break;
                case Signal.CommandState.StatusPartialStructuresNotSupported:
                    Abort(Job.JobAbortReason.PartialStructuresNotSuppported);
                    break;
                case Signal.CommandState.StatusElolegicNotAvailable:
                    Abort(Job.JobAbortReason.ElolegicNotAvailable);
                    break;
                default:
                    Abort(Job.JobAbortReason.AnyReason);
                    break;
            }

            // Cleared after Abort so the job is no longer held open once any error has been
            // handled.
            _KeepJobAlive = false;
        }
    }
}

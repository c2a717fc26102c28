/*
 * Runs the export of keyplan data to an actuator as one signal exchange with the PD. Build queues
 * a start signal carrying the logical name, a file type chosen from the login master's technology,
 * and the keyplan, then keeps the job alive. HandleReceivedSignal reacts to the PD's replies. It
 * rescales progress, forwards time-shift indications as events, answers name conflicts, and ends
 * the job on the finished indication or on a rejected start. Error codes go through
 * HandleErrorCode, which aborts with a matching reason and releases the keep-alive.
 * ActuatorTimeShiftResponse queues the user's time-shift answer as an outgoing signal.
 */
using System;

using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.Kabafile.Domain;

using Symelor.Shared.Diagnostics;



namespace Symelor.Garlenor.SmartCom.Jobs
{
    
    /// <summary>
    /// Write keyplan, keyring and data in actuator
    /// </summary>
    internal class JobRemoteExportCore : JobRemoteActuator
    {
        #region Members
        private Media _LoginMaster;
        private ActuatorName _LogicalName;
        private String _Keyplan;
        #endregion


        /// <summary>
        /// Only stores the values. The login master must be set before Build, because Build reads
        /// its Technology.
        /// </summary>
        public JobRemoteExportCore(string keyplan, ActuatorName actuatorName, Media loginMaster)
        {
            _Keyplan = keyplan;
            _LogicalName = actuatorName;
            _LoginMaster = loginMaster;
        }

        internal override void Build(int instance)
        {
            base.Build(instance);

            //create and send signal
            SignalRemoteExportStart signal = new SignalRemoteExportStart();
            signal.FileName = _LogicalName.Name;
            // A LegicPrime master selects file type 0x0001. Any other technology selects 0x0002.
            if (_LoginMaster.Technology == Symelor.Garlenor.Kabafile.Domain.Media.MediaTechnology.LegicPrime)
                signal.FileType = 0x0001;
            else
                signal.FileType = 0x0002;
            signal.Keyplan = _Keyplan;

            // Adding the signal to the outgoing list is what starts the export. Nothing is sent
            // from the constructor.
            _SignalListOut.Add(signal);
            // Keeps the job running while it waits for PD indications. It is cleared on the
            // finished indication or in HandleErrorCode.
            _KeepJobAlive = true;
           
        }

        #region Signals
        /// <summary>
        /// Handles "SignalRemoteExportStart", "SignalRemoteProgressInd", "SignalRemoteFinishedInd", "SignalActuatorNameConflictInd", "SignalRemoteTimeShiftInd"
        /// </summary>
        internal override bool HandleReceivedSignal(CommandCode command, byte[] frame)
        {
            switch (command)
            {
                case CommandCode.CommandExportStart:
                    {
                        SignalRemoteExportStart signal = new SignalRemoteExportStart(frame);
                        if (signal.Status != CommandState.StatusOK)
                        {
                            _Log.Write("PD rejected execution: " + signal.Status.ToString());
                            HandleErrorCode((UInt16)signal.Status);
                            // Returns false without marking the current signal executed, after
                            // HandleErrorCode has already aborted the job with the mapped reason.
                            return false;
                        }
                    } break;
                case CommandCode.CommandTimeShiftInd:
                    {
                        _Log.Write("Time-Shift in actuator must be handled");
                        SignalRemoteTimeShiftInd signal = new SignalRemoteTimeShiftInd(frame);
                        // Only raises the event. The reply is sent later, when
                        // ActuatorTimeShiftResponse is called.
                        ShotActuatorTimeShiftEvent(signal.ActuatorTime);
                        
                    } break;
                case CommandCode.CommandProgressInd:
                    {
                        SignalRemoteProgressInd signal = new SignalRemoteProgressInd(frame);
                        // Maps the reported progress into the range 10 to 90 and truncates it. A
                        // report of 0 gives 10, 50 gives 50, 100 gives 90, and 33 gives 36.4,
                        // shown as 36.
                        int ProgressValue = (int)(10 + (signal.Progress*0.8));
                        _Log.Write("Actuator export Progress", ProgressValue);
                        ShotProgressIndicationEvent(ProgressValue);
                    } break;
                case CommandCode.CommandFinishedInd:
                    {
                         // Clears the keep-alive before checking the result, so the job can end
                         // whether the export succeeded or failed.
                         _KeepJobAlive = false;
                        SignalRemoteFinishedInd signal = new SignalRemoteFinishedInd(frame);
                        if (signal.Result == 0x1000)
                        {
                            _Log.Write("Actuator configured");
                            // Aborting with JobNotAborted ends the job as a success, which the
                            // parent job treats as a normal finish.
                            Abort(JobAbortReason.JobNotAborted);
                           
                        }
                        else
                        {
                            _Log.WriteError("Error in Actuator configuration");
                            HandleErrorCode(signal.Result);
                        }

                    } break;
                case CommandCode.CommandActuatorNameConflictInd:
                    {
                        //Called when integrity check upon login failed, that means, PD has corrupted data of this actuator and exports data again, but with name conflict.
                        //in this case, we say yes, and the firmware overwrites the existing actuator.
                        SignalActuatorNameConflictInd signal = new SignalActuatorNameConflictInd(frame);
                        _Log.Write("Actuator Name Conflict found, but we continue. Name: " + signal.FileName);
                        // Answers the conflict by queuing a conflict signal built with true.
                        _SignalListOut.Add(new SignalActuatorNameConflictInd(true));
                    } break;
                case CommandCode.CommandFileExistsInd:
                    // The file-exists indication takes no action but is still marked executed
                    // below. Any command not listed here is handled the same way.
                    break;
            }
            
            // Marks the current signal executed for every case except a rejected start, which
            // returned earlier.
            _ActualSignal.State = SignalState.Executed;
            return true;
        }

        #endregion

        /// <summary>
        /// Turns a PD status or result code into an abort reason and ends the job. Codes 0x100D and
        /// 0x100E give the same reason.
        /// </summary>
        private void HandleErrorCode(UInt16 code)
        {
            switch (code)
            {
                case 0x1001: Abort(JobAbortReason.Busy); break;
                case 0x1002: Abort(JobAbortReason.RemoteDataNotFound); break;
                case 0x1003: Abort(JobAbortReason.RemoteLoginFailed); break;
                case 0x1004: Abort(JobAbortReason.IncompatibleHardware); break;
                case 0x1005: Abort(JobAbortReason.RemoteCommunicationError); break;
                case 0x1006: Abort(JobAbortReason.FileError); break;
                case 0x1007: Abort(JobAbortReason.ActuatorConfigurationError); break;
                case 0x1008: Abort(JobAbortReason.ElostarNotAvailable); break;
                case 0x1009: Abort(JobAbortReason.IncompatibleFirmware); break;
                case 0x100A: Abort(JobAbortReason.UserAborted); break;
                case 0x100B: Abort(JobAbortReason.MasterMismatch); break;
                case 0x100C: Abort(JobAbortReason.ElolegicNotAvailable); break;
                case 0x100D: Abort(JobAbortReason.PartialStructuresNotSuppported); break;
                case 0x100E: Abort(JobAbortReason.PartialStructuresNotSuppported); break;
                case 0x100F: Abort(JobAbortReason.VirtualMasterNameConflict); break;

                // Any code outside 0x1001 to 0x100F, including an unexpected status value, aborts
                // with AnyReason.
                default: Abort(JobAbortReason.AnyReason); break;
 
            }
            // Releases the keep-alive after every abort, so an error always lets the job finish.
            _KeepJobAlive = false;
        }


        public override void ActuatorTimeShiftResponse(bool setTime, DateTime time)
        {
            // Queues the user's decision and chosen time as an outgoing reply to the earlier
            // time-shift indication. The parent export job forwards its own response here.
            _SignalListOut.Add(new SignalRemoteTimeShiftInd(setTime, time));
        }
        #region Methods
        public override string ToString()
        {
            return "JobRemoteExportCore";
        }

        #endregion
    }
}

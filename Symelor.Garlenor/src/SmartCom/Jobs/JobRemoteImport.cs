using System;

using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Shared.Diagnostics;




namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Remote actuator import job. It reads the logical actuator name, the logical actuator keyplan name and
    /// the firmware version, after exporting the master list of activation. If the import is based on a session, the PD
    /// erases the session
    /// </summary>
    public class JobRemoteImport : JobRemoteActuator
    {
        /// <summary>
        /// Category of file to import. Default value is Configuration. Possible options: Configuration or Traceback.
        /// </summary>
        public enum FileCategoryType
        {
            /// <summary>
            /// File containing the data
            /// </summary>
            Configuration,
            /// <summary>
            /// File containing masters out of validation.
            /// </summary>
            Traceback
        }

        #region Members
        /// <summary>
        /// Keyplan for filter, if null all keyplans
        /// </summary>
        private String _Keyplan;
        /// <summary>
        /// true to overwrite existing actuator, false to get an abort event with the reason "FileExits" when actuator alreadyx exists
        /// </summary>
        private bool _OverwriteExistingFile;
        /// <summary>
        /// File info from the job.
        /// </summary>
        private PDFileInfo _FileInfo;
        private FileCategoryType _FileCategory;
        private JobRemoteImportCore _CoreJob;
        private Media _LoginMaster;
        private Boolean _AnyMaster;
        private Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE _FileType;
        private Media _SecondaryMaster;
        #endregion

        #region Events

        #region FileExists
        /// <summary>
        /// If an actuator file with the same name is already in the activation, this event is shot. The Application shows a
        /// depending dialog and the user then must answer by calling FileExists response. If this event is not handled but
        /// overwriting is not enforced, this leads to an Abort with JobAbortReason.FileExits
        /// </summary>
        public event FileExistsDelegate FileExits;
        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// Get the file info after the import process.
        /// </summary>
        public PDFileInfo FileInfo
        {
            get { return _FileInfo; }
        }
        /// <summary>
        /// Login master. If null, any master is accepted.
        /// </summary>
        public Media LoginMaster
        {
            get { return _LoginMaster; }
            set
            {
                // A null master means any master is accepted. AnyMaster and LoginMaster are kept
                // consistent.
                _AnyMaster = value == null ? true : false;
                _LoginMaster = value;
            }
        }
        /// <summary>
        /// Category of file to import
        /// </summary>
        public FileCategoryType FileCategory
        {
            get { return _FileCategory; }
            set { _FileCategory = value; }
        }
        /// <summary>
        /// Type of file to import. Convert only Configuration or Traceback.
        /// </summary>
        public Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE FileType
        {
            get { return _FileType; }
            set
            {
                // Only the two configuration and two traceback types are accepted. Any other type
                // throws, including from the constructors.
                if (value == Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG ||
                    value == Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG)
                {
                    _FileCategory = FileCategoryType.Configuration;
                }
                else if (value == Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK ||
                    value == Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK)
                {
                    _FileCategory = FileCategoryType.Traceback;
                }
                else throw new ArgumentException("Invalid file type in " + this.ToString());
                _FileType = value;
            }
        }
        /// <summary>
        /// Set or get a value if any master is accepted as login master. If true the LoginMaster is set tp null
        /// </summary>
        public bool AnyMaster
        {
            get { return _AnyMaster; }
            set
            {
                if (value)
                {
                    _LoginMaster = null;
                }
                _AnyMaster = value;
            }
        }
        /// <summary>
        /// The keyplan name.
        /// </summary>
        public string Keyplan
        {
            get { return _Keyplan; }
            set { _Keyplan = value; }
        }

        /// <summary>
        /// Selects whether an existing actuator is overwritten. If not a AbortReason.ActuatotrFileExists is set
        /// </summary>
        public bool OverwriteExistingFile
        {
            get { return _OverwriteExistingFile; }
            set { _OverwriteExistingFile = value; }
        }
        #endregion

        public JobRemoteImport() : this(Symelor.Garlenor.SmartCom.Data.PDKeyplanInfo.DefaultKeyplanName, Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG)
        {
        }

        public JobRemoteImport(string keyplan, Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE fileType)
        {
            Keyplan = keyplan;
            this.LoginMaster = null;
            this.FileType = fileType;
            _OverwriteExistingFile = false;
        }

        public JobRemoteImport(string keyplan, Media loginMaster, Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE fileType)
        {
            Keyplan = keyplan;
            this.LoginMaster = loginMaster;
            this.FileType = fileType;
            _OverwriteExistingFile = false;
        }




        #region Methods

        public override string ToString()
        {
            return "JobRemoteImport";
        }

        #endregion

        internal override void Build(int instance)
        {
            base.Build(instance);
            ComDataLink.GetInstance(0).ChangeConnectionTimeouts(20,3);
            // The fallback master is reset on each build so a previous run's master is not reused.
            _SecondaryMaster = null;

            // Without overwriting and without a FileExits handler, a name clash could never be
            // answered, so the job aborts here.
            if (FileExits == null && !_OverwriteExistingFile)
            {
                _Log.WriteError("When overwriting disabled, FileExists must be subscribed! Never ending job stopped.");
                Abort(JobAbortReason.ParameterError);
                return;

            }

            JobMediaWaitForMaster jobWaitForMaster = new JobMediaWaitForMaster(false);
            jobWaitForMaster.Master = _LoginMaster;
            jobWaitForMaster.MasterRequired += new InsertMediaDelegate(jobWaitForMaster_MasterRequired);
            jobWaitForMaster.Finished += new FinishedEventDelegate(jobWaitForMaster_Finished);
            AddSubJob(jobWaitForMaster);
        }


        #region Signals
        internal override bool HandleReceivedSignal(Symelor.Garlenor.SmartCom.Communication.Signal.CommandCode command, byte[] frame)
        {
            if (this.HandleReceivedSignalInSubJobs(command, frame)) return true;
            //else
            _Log.WriteError("Unhandled Signal: " + command.ToString());
            return true;
        }
        #endregion
        public override void OnFinished()
        {
            ComDataLink.GetInstance(0).ChangeConnectionTimeoutsToDefault();
        }


        #region Event handlers
        
        private void jobWaitForMaster_MasterRequired(MediaInsertEventArgs args, object sender)
        {
            //called, either if we can't login with the login master (nothing inserted or wrong master), or login succeeded but wrong master inserted
            ShotMasterRequiredEvent(args);

        }

        private void jobWaitForMaster_Finished(int channel, Job job)
        {
            JobMediaWaitForMaster jobWaitForMaster = job as JobMediaWaitForMaster;
            if (jobWaitForMaster == null)
            {
                _Log.WriteError("Invalid job in jobWaitForMaster_Finished received: "+ job.GetType().ToString());
                return;
            }
            if (jobWaitForMaster.AbortReason != JobAbortReason.JobNotAborted)
            {
                Abort(jobWaitForMaster.AbortReason);
                return;
            }
            //else we have a matching master currently inserted on the pd, continue with the import
            _Log.Write("Master found, continue with import");
            ShotProgressIndicationEvent(0);
            
            //get master
            Media master = null;
            // Elolegic is preferred. If both masters are present, the Elostar one is kept as a
            // fallback for a failed login.
            if (jobWaitForMaster.CurrentElolegicMaster != null && jobWaitForMaster.CurrentElolegicMaster.MediaType != Media.MediaTypes.None)
            {
                master = jobWaitForMaster.CurrentElolegicMaster;
            }
            if (jobWaitForMaster.CurrentElostarMaster != null && jobWaitForMaster.CurrentElostarMaster.MediaType != Media.MediaTypes.None)
            {
                if (jobWaitForMaster.CurrentElolegicMaster != null && jobWaitForMaster.CurrentElolegicMaster.MediaType != Media.MediaTypes.None)
                {
                    //here we have a handle for a fallback, if the login fails we may switchover to the elostar master
                    _SecondaryMaster = jobWaitForMaster.CurrentElostarMaster;
                }
                else master = jobWaitForMaster.CurrentElostarMaster;
            }

            // If neither master has a media type, master stays null and StartImport dereferences
            // it.
            StartImport(master);
     
        }

        void _CoreJob_ActuatorTimeShift(ActuatorTimeShiftEventArgs eventArgs, object sender)
        {
            ShotActuatorTimeShiftEvent(eventArgs.ActuatorTime);
        }

        void _CoreJob_Finished(int channel, Job job)
        {
            // A null FileInfo is taken to mean the import with the primary master failed.
            _FileInfo = _CoreJob.FileInfo;
            if (job.AbortReason == JobAbortReason.JobCanceled)
            {
                _Log.Write("Core Job was cancelled");
                // A cancelled core job cancels this job as well, instead of aborting it.
                this.Cancel();
                return;
            }
            //test if data in current job are valid
            else if (_FileInfo == null && _SecondaryMaster != null)
            {
                if (_SecondaryMaster.MediaType != Media.MediaTypes.None)
                {
                    _Log.Write("Login failed with the primary master, try the secondary one");
                    // Only one retry is made: the fallback is cleared before the next finish.
                    StartImport(_SecondaryMaster);
                    _SecondaryMaster = null;
                    return;
                }
                Abort(job.AbortReason);
                return;
            }

            Abort(job.AbortReason);
        }
        
        void _CoreJob_MasterRequired(MediaInsertEventArgs args, object sender)
        {
        }

        void _CoreJob_FileExits(ActuatorFileExistsEventArgs eventArgs, object sender)
        {
            if(FileExits != null)
                FileExits(eventArgs, this);
        }

        public void FileExitsResponse(bool overwrite)
        {
            // Only valid once a core job exists, that is after the master wait has finished.
            _CoreJob.FileExitsResponse(overwrite);
        }

        void _CoreJob_ProgressIndication(int channel, int percent)
        {
            ShotProgressIndicationEvent(percent);
        }

        public override void ActuatorTimeShiftResponse(bool setTime, DateTime time)
        {
            _CoreJob.ActuatorTimeShiftResponse(setTime, time);
        }

        void StartImport(Media master)
        {
            //Set the filetype depending on media and category
            if (master.Technology == Media.MediaTechnology.LegicPrime)
            {
                if (_FileCategory == FileCategoryType.Traceback)
                    _FileType = Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK;
                else if (_FileCategory == FileCategoryType.Configuration)
                    _FileType = Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG;
            }
            else if (master.Technology == Media.MediaTechnology.Elostar)
            {
                if (_FileCategory == FileCategoryType.Traceback)
                    _FileType = Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK;
                else if (_FileCategory == FileCategoryType.Configuration)
                    _FileType = Symelor.Garlenor.Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG;
            }
            else
            {
                _Log.WriteError("Invalid MediaTechnology: "+ master.Technology.ToString());
            }

            // A new core job with new handlers is created for each attempt, including the fallback
            // retry.
            _CoreJob = new JobRemoteImportCore(Keyplan, _FileType, OverwriteExistingFile);
            _CoreJob.ActuatorTimeShift += new ActuatorTimeShiftDelegate(_CoreJob_ActuatorTimeShift);
            _CoreJob.Finished += new FinishedEventDelegate(_CoreJob_Finished);
            _CoreJob.MasterRequired += new InsertMediaDelegate(_CoreJob_MasterRequired);
            _CoreJob.FileExits += new FileExistsDelegate(_CoreJob_FileExits);
            _CoreJob.ProgressIndication += new ProgressEventDelegate(_CoreJob_ProgressIndication);
            AddSubJob(_CoreJob);
        }
       #endregion


    }
}

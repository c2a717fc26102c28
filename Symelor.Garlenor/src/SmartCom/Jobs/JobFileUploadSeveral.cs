/*
 * Uploads several files by turning each entry of Files into a JobFileUpload and queuing those
 * uploads as subjobs, either directly in Build or, when _LocalExecution is set, from a dedicated
 * thread. After each upload, the file's login master is checked against the masters already
 * gathered. An unknown master brings in a JobMediaWaitForMaster job that asks the caller through
 * MasterRequired. Progress combines the count of finished files with the percent of the running
 * upload. Files whose master is known or was supplied are collected for FilesUploaded. Without a
 * MasterRequired subscriber, Build aborts the job.
 */
using System;
using System.Threading;
using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Shared.Diagnostics;

#pragma warning disable 1591
namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Summary description for JobFileUploadSeveral.
    /// </summary>
    [Serializable()]
    public class JobFileUploadSeveral : JobFile
    {
        #region Variables

        private PdFileInfoCollection _FileInfo;

        /// <summary>
        /// Count of non-null entries in Files; entries rejected for a missing name or keyplan stay
        /// counted.
        /// </summary>
        private int _FilesToUpload;
        /// <summary>
        /// Uploads counted as done; the progress handler also uses it as a position in
        /// _SubJobsList.
        /// </summary>
        private int _FilesUploaded;
        private int _PercentsDone;

        private System.Collections.Generic.List<FileBase> _UploadedFiles;

        /// <summary>
        /// Login masters known to be present or already requested; a file whose master is here
        /// needs no new wait job.
        /// </summary>
        [NonSerialized]
        private MediaCollection _MasterCollection;

        /// <summary>
        /// Shared between callbacks: jobUpload_Finished stores the finished file here, and
        /// jobMediaWaitForMaster_Finished later reads its FileData.
        /// </summary>
        private FileProgressEventArgs _CurrentFileProgressEventArgs;

        [NonSerialized]
        private CollectionJob _OwnJobList;

        [NonSerialized]
        private Thread _UploadThread;

        #endregion
        #region Properties

        public PdFileInfoCollection Files
        {
            get { return _FileInfo; }
            set { _FileInfo = value; }
        }

        public FileBase[] FilesUploaded
        {
            // Two passes: count the non-null entries, then copy them into an array of that size;
            // returns null when there are none.
            get
            {
               int length = 0;
               foreach (FileBase file in _UploadedFiles)
               {
                  if (file != null)
                  {
                     length++;
                  }
               }

               if (length == 0)
               {
                   return null;
               }

               FileBase[] returnBuffer = new FileBase[length];
               length = 0;
               foreach (FileBase file in _UploadedFiles)
               {
                  if (file != null)
                  {
                     returnBuffer[length] = file;
                     length++;
                  }
               }
               return returnBuffer;
            }
        }

        #endregion
        #region Events
        public event FileTransferProgressHandler FileTransferProgress;
        public event InsertMediaDelegate MasterRequired;
        #endregion
        #region Construction / Finalization

        public JobFileUploadSeveral()
        {
            _UploadedFiles = new System.Collections.Generic.List<FileBase>();
            _FileInfo = new PdFileInfoCollection();
            _MasterCollection = new MediaCollection();
            _OwnJobList = new CollectionJob();
        }


        #endregion
        #region Methods

        public override String ToString()
        {
            return "JobFileUploadSeveral";
        }

         /// <summary>
         /// Waiting for a master leaves nothing on the hardware to finish, so the job aborts at
         /// once. Otherwise a timer of the given length ends the job through Cancel() when it
         /// elapses. A controlled Cancel(true) sets CancelRequested before arriving here, so
         /// jobUpload_Finished may cancel sooner.
         /// </summary>
         public override void Cancel(TimeSpan timeout)
         {
            int timeoutSeconds = (int)timeout.TotalSeconds;
            if (CurrentSubJob is JobMediaWaitForMaster)
            {
               Abort(JobAbortReason.JobCanceled);
            }
            else
            {
               SetCancelTimer(true,timeoutSeconds);
            }
         }

        internal override void Build(int instance)
        {
            base.Build(instance);

            _PercentsDone = 0;

            _OwnJobList = new CollectionJob();

            // Without a subscriber a master request could never be answered, and the job would
            // wait without end.
            if (MasterRequired == null)
            {
                    _Log.WriteError("MasterRequired event not subscribed, never ending job stopped.");
                    Abort(JobAbortReason.ParameterError);
                    return;
            }
            if (_LocalPath != null)
            {
                if (!CheckPath())
                {
                    _Log.WriteError("Invalid Path, Job stopped");
                    Abort(JobAbortReason.ParameterError);
                    return;
                }

            }
            _FilesToUpload = _FileInfo.Count;
            _UploadedFiles.Clear();
            foreach (PDFileInfo fileInfo in _FileInfo)
            {
                bool valid = true;
                if (fileInfo == null)
                {
                    _Log.WriteError("Invalid type in _Files (null found)");
                    _FilesToUpload--;
                }
                else
                {
                    JobFileUpload newUpload = new JobFileUpload();
                    newUpload.LogicalName = new ActuatorName(fileInfo.LogicalName);
                    newUpload.Keyplan = this.Keyplan;
                    newUpload.Type = fileInfo.Type;
                    if (newUpload.LogicalName.Name.Length == 0 || newUpload.Keyplan.Length == 0)
                    {
                        _Log.WriteError("Logical Name or Keyplan was not set");
                        valid = false;
                    }
                    // Progress and finish callbacks are hooked only when _LocalPath is null;
                    // otherwise these uploads report nothing back to this job.
                    if (_LocalPath == null)
                    {
                        newUpload.ProgressIndication += new ProgressEventDelegate(jobUpload_ProgressIndication);
                        newUpload.Finished += new FinishedEventDelegate(jobUpload_Finished);
                    }
                    if (valid) _OwnJobList.Add(newUpload);
                }
            }
            // _KeepJobAlive is set before the thread starts, so the base Execute does not finish
            // the job while the thread is still adding uploads.
            if (_LocalExecution)
            {
               _KeepJobAlive = true;
               StartLocal();
            }
            else
            {
               foreach (JobFileUpload newUpload in _OwnJobList)
               {
                  AddSubJob(newUpload);
               }
            }

            _FilesUploaded = 0;
        }


        private void StartLocal()
        {
            _UploadThread = new Thread(new ThreadStart(UploadThread));
            _UploadThread.Name = "SmartCom Upload Thread";
            _UploadThread.Priority = ThreadPriority.Highest;
            _UploadThread.Start();
        }


        private void UploadThread()
        {
            _KeepJobAlive = true;
            _FilesUploaded = 0;
            foreach (JobFileUpload newUpload in _OwnJobList)
            {
                // The upload is counted as soon as AddSubJob has built and queued it; the loop
                // does not wait for it to run. _FilesToUpload is at least the number of queued
                // uploads here, so the division below has no zero divisor.
                AddSubJob(newUpload);
               _FilesUploaded++;
               // Integer arithmetic. With 3 files, the first file gives 100*1/3 = 33 and the last
               // one 100.
               _PercentsDone = 100 * _FilesUploaded / _FilesToUpload;
               ShotProgressIndicationEvent(_PercentsDone);
               if (FileTransferProgress != null)
               {
                  PDFileInfo info = new PDFileInfo();
                  info.LogicalName = newUpload.File.FullFileName.ToString();
                  info.Keyplan = newUpload.File.Keyplan;
                  info.Type = newUpload.File.FileType;
                  ShotFileProgress(info);
               }
              PDFileInfo fTemp = new PDFileInfo();
              fTemp.LogicalName = newUpload.File.FullFileName.ToString();
              fTemp.Keyplan = newUpload.File.Keyplan;
              fTemp.Type = newUpload.File.FileType;
              _CurrentFileProgressEventArgs = new FileProgressEventArgs(fTemp, _FilesUploaded, _FilesToUpload, _PercentsDone, newUpload.File);
              // A known master lets the file be recorded and reported at once, with its file data.
              if (_MasterCollection.ContainsMedia(newUpload.File.LoginMaster))
              {
                 _UploadedFiles.Add(newUpload.File);
                 if (FileTransferProgress != null)
                 {
                    FileTransferProgress(_CurrentFileProgressEventArgs);
                 }
              }
              else
              {
                 _Log.Write("Master needed (local): " + newUpload.File.LoginMaster.ToString());
                 // For an unknown master, a wait job is queued on channel 1 and this thread checks
                 // its state every 30 ms. If that job aborts, this job aborts with the same reason
                 // and the thread ends. Otherwise the master is remembered and the file recorded.
                 JobMediaWaitForMaster jobMaster = new JobMediaWaitForMaster(_LocalExecution);
                 jobMaster.Master = newUpload.File.LoginMaster;
                 jobMaster.MasterRequired += new InsertMediaDelegate(jobMediaWaitForMaster_MasterRequired);
                 ComControl.GetInstance(1).AddJob(jobMaster);
                 while (jobMaster.State == JobState.Pending) Thread.Sleep(30);
                 if (jobMaster.AbortReason != JobAbortReason.JobNotAborted)
                 {
                    Abort(jobMaster.AbortReason);
                    _KeepJobAlive = false;
                    return;
                 }
                 _MasterCollection.Add(newUpload.File.LoginMaster);
                 _UploadedFiles.Add(newUpload.File);
              }
              _Log.Write("Upload of " + newUpload.File.FullFileName + " finished");
            }
            // Clearing the flag lets the next base Execute raise Finished once no subjob is
            // pending.
            _KeepJobAlive = false;
        }

        internal override bool HandleReceivedSignal(Communication.Signal.CommandCode command, byte[] frame)
        {
            // Replies go to the first pending subjob; this job's own progress comes from
            // jobUpload_ProgressIndication instead of the base handler.
            HandleReceivedSignalInSubJobs(command, frame);
            return true;
        }

        private void jobUpload_ProgressIndication(int channel, int percent)
        {
            if (_FilesToUpload == 0) _FilesToUpload = 1; // prevent division by 0
            // Example with 4 files, 1 done and the running upload at 50: 100*1/4 + 50/4 = 25 + 12
            // = 37.
            _PercentsDone = 100 * _FilesUploaded / _FilesToUpload + percent / _FilesToUpload;
            ShotProgressIndicationEvent(_PercentsDone);
            if (FileTransferProgress != null)
            {
                try
                {
                   // The running upload is looked up at position _FilesUploaded. If that entry is
                   // out of range or not a JobFileUpload, the exception is caught and logged, and
                   // no file progress is sent.
                   JobFileUpload _jobTmp = _SubJobsList[_FilesUploaded] as JobFileUpload;
                   PDFileInfo info = new PDFileInfo();
                   info.LogicalName = _jobTmp.LogicalName.Name;
                   info.Keyplan = _jobTmp.Keyplan;
                   info.Type = _jobTmp.Type;
                   ShotFileProgress(info);
                }
                catch (Exception exc)
                {
                    SystemDebugLog.WriteLine("Invalid Subjob for casting: " + exc.Message);
                    _Log.WriteError("Invalid Subjob for casting: " + exc.Message);
                }
            }
        }

        private void jobUpload_Finished(int channel, Job job)
        {
            JobFileUpload _jobTmp = job as JobFileUpload;
            if (_jobTmp != null)
            {
                // A failed upload aborts the whole job with the upload's own reason.
                if (_jobTmp.AbortReason != JobAbortReason.JobNotAborted)
                {
                    Abort(_jobTmp.AbortReason);
                    return;
                }
                _Log.Write("Upload of " + _jobTmp.File.FullFileName + " finished");
                _FilesUploaded++;

                PDFileInfo file = new PDFileInfo();
                file.LogicalName = _jobTmp.File.FullFileName.ToString();
                file.Keyplan = _jobTmp.File.Keyplan;
                file.Type = _jobTmp.File.FileType;

                _CurrentFileProgressEventArgs = new FileProgressEventArgs(file, _FilesUploaded, _FilesToUpload, _PercentsDone, _jobTmp.File);

                // After Cancel(true) the job stops once the current upload finishes. The file is
                // kept only if its master is known, then Cancel() aborts with JobCanceled.
                if (CancelRequested)
                {
                    if (_MasterCollection.ContainsMedia(_jobTmp.File.LoginMaster))
                    {
                        _UploadedFiles.Add(_jobTmp.File);
                    }
                    Cancel();
                }
                else
                {
                    // Files of the PD directory type are recorded without a master check.
                    if (_MasterCollection.ContainsMedia(_jobTmp.File.LoginMaster) || _jobTmp.File.FileType == Kabafile.Domain.Definitions.enumFILETYPE.FT_FILETYPE_PD_DIR)
                    {
                        _UploadedFiles.Add(_jobTmp.File);
                    }
                    else
                    {
                        _Log.Write("Master needed: " + _jobTmp.File.LoginMaster.ToString());
                        JobMediaWaitForMaster jobMaster = new JobMediaWaitForMaster(_LocalExecution);
                        jobMaster.Master = _jobTmp.File.LoginMaster;
                        jobMaster.MasterRequired += new InsertMediaDelegate(jobMediaWaitForMaster_MasterRequired);
                        jobMaster.Finished += new FinishedEventDelegate(jobMediaWaitForMaster_Finished);
                        // The master is added before the wait job runs, so later files with the
                        // same master do not queue a second wait.
                        _MasterCollection.AddUnique(_jobTmp.File.LoginMaster);
                        // Inserting right after the finished upload makes the wait job the next
                        // pending subjob that the base Execute runs.
                        InsertSubJob(jobMaster, job);
                    }
                }
            }
        }

        private void jobUpload_FinishedLocal(int channel, Job job)
        {
            JobFileUpload _jobTmp = job as JobFileUpload;
            if (_jobTmp != null)
            {
                _Log.Write("Upload of " + _jobTmp.File.FullFileName + " finished");
                _FilesUploaded++;

                PDFileInfo file = new PDFileInfo();
                file.LogicalName = _jobTmp.File.FullFileName.ToString();
                file.Keyplan = _jobTmp.File.Keyplan;
                file.Type = _jobTmp.File.FileType;

                _CurrentFileProgressEventArgs = new FileProgressEventArgs(file, _FilesUploaded, _FilesToUpload, _PercentsDone, _jobTmp.File);

                _UploadedFiles.Add(_jobTmp.File);
            }
        }

        private void jobMediaWaitForMaster_MasterRequired(MediaInsertEventArgs args, object sender)
        {
            _Log.Write("Master needed: " + args.RequestedMedia[0].ToString());
            MasterRequired(args, this);
        }

        private void jobMediaWaitForMaster_Finished(int channel, Job job)
        {
            // Removing the wait job in the remote case leaves only uploads in _SubJobsList, the
            // layout that the position lookup in jobUpload_ProgressIndication depends on.
            if (job is JobMediaWaitForMaster && !_LocalExecution)
            {
                _SubJobsList.Remove(job);
            }
            if (job.AbortReason == JobAbortReason.JobNotAborted)
            {
                // When the master was supplied, the FileData of the args last stored in
                // _CurrentFileProgressEventArgs is recorded as uploaded.
                _UploadedFiles.Add(_CurrentFileProgressEventArgs.FileData);
            }
        }

        private void ShotFileProgress(PDFileInfo info)
        {
           if (FileTransferProgress != null)
           {
              // currentFile is the 1-based number of the file in progress, capped at the total:
              // with 3 files, 1 done gives 2 and 3 done gives 3.
              int currentFile = 0;
              if (_FilesUploaded < _FilesToUpload)
              {
                 currentFile = _FilesUploaded + 1;
              }
              else
              {
                 currentFile = _FilesToUpload;
              }
              // This replaces the shared args with ones that carry no file data.
              _CurrentFileProgressEventArgs = new FileProgressEventArgs(info, currentFile, _FilesToUpload, _PercentsDone);
              FileTransferProgress(_CurrentFileProgressEventArgs);
           }
        }
        #endregion

    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// This JobFileDownload can download several files at once
    /// </summary>
    [Serializable]
	public class JobFileDownloadSeveral : JobFile
	{
		#region vars

		/// <summary>
		/// Used as the polling interval in milliseconds while waiting for a master job to leave the
		/// Created state.
		/// </summary>
		protected const int _DefaultCancelTime = 30;

		private List<FileBase> _Files;
		private int _FilesToDownload;
		private int _FilesDownloaded;
		private int _PercentsDone;

		// Jobs, copied to SubjobsList or for local execution
		private CollectionJob		_DownloadList;
		private Thread				_DownloadThread;

		// Masterrequired management
		private	MediaCollection				_MasterCollection;
		private	Media						_MasterFound;

		// Collection of local jobs for progress management, only used for local execution.
		private CollectionJob			    _OwnJobList;

		private List<FileBase>		        _DownloadedFiles;

		#endregion

        /// <summary>
        /// Event for the file progress
        /// </summary>
        public event FileTransferProgressHandler FileTransferProgress;

        /// <summary>
        /// Event for media insertion, triggers an UI event
        /// </summary>
        public event InsertMediaDelegate			MasterRequired;

		#region properties

		public List<FileBase> Files
		{
			get { return _Files; }
			set { _Files = value; }
		}

		/// <summary>
		/// Get the downloaded files for identification purposes
		/// </summary>
		public List<FileBase> DownloadedFiles
		{
			get { return _DownloadedFiles; }
		}

		#endregion

		public JobFileDownloadSeveral()
		{
			_Files				= new List<FileBase>(1);

			_MasterCollection = new MediaCollection();
		}


		/// <summary>
		/// A job waiting for a master medium has no transfer in progress, so it is aborted at once;
		/// otherwise a cancel timer lets the running download finish gracefully.
		/// </summary>
		public override void Cancel(TimeSpan timeout)
		{
			int cancelTime = (int) timeout.TotalSeconds;

			if (CurrentSubJob is JobMediaWaitForMaster)		// Cancel the job immediately
			{
				Abort(JobAbortReason.JobCanceled);
			}
			else											// try to cancel the job gracefully
			{
				SetCancelTimer(true, cancelTime);
			}
		}


		#region ToString
		public override string ToString()
		{
			return "JobFileDownloadSeveral";
		}
		#endregion


		/// <summary>
		/// Builds one wait-for-master job per distinct login master, placed before the first
		/// download that needs it, then one download job per valid file. Entries that are not
		/// FileBase or whose login master is not a master are skipped and reduce the file count.
		/// </summary>
		internal override void Build(int instance)
		{
			base.Build(instance);

            _PercentsDone = 0;

            CheckPath();

			_DownloadedFiles = new List<FileBase>();

			// are there any subscribers at all?
			if (MasterRequired == null)
			{
				_Log.WriteError("MasterRequired event not subscribed, never ending job stopped.");

				Abort(JobAbortReason.ParameterError);
				return;
			}

			// create list of jobs to do
			_FilesToDownload = _Files.Count;

			_OwnJobList = new CollectionJob();

			foreach (object file in _Files)
			{
				FileBase filePc = file as FileBase;

				if (filePc == null)
				{
					_Log.WriteError("Invalid type in _Files: " + file.GetType().ToString());
					_FilesToDownload--;
					continue;
				}

				if (filePc.LoginMaster != null && !filePc.LoginMaster.IsMaster())
				{
					_Log.WriteError("Invalid LoginMaster: " + filePc.FullFileName.ToString() + ", " + filePc.LoginMaster.ToString());
					_FilesToDownload--;
					continue;
				}

				// create subjobs
				JobFileDownload job	= new JobFileDownload();

				job.File = filePc;
				job.Keyplan = filePc.Keyplan;

				if (_LocalPath == null)
				{
					// add event handler for subjob only if download is executed on remote side
                    job.ProgressIndication += DownloadProgressIndication;
				}

				// get needed master information (if we have a master inserted already, it's OK)
				if (filePc.LoginMaster == null)
				{
					_Log.WriteError("No Login-Master defined: " + filePc.FullFileName.ToString());

					Abort(JobAbortReason.ParameterError);
					return;
				}

				// Each master is requested only once, so files sharing a master get a single wait
				// job.
				if (!_MasterCollection.ContainsMedia(filePc.LoginMaster))
				{
					JobMediaWaitForMaster jobMedia = new JobMediaWaitForMaster(_LocalExecution);
                    jobMedia.Master = filePc.LoginMaster;
                    jobMedia.MasterRequired += jobMediaWaitForMaster_MasterRequired;
                    jobMedia.Finished += jobMediaWaitForMaster_Finished;

                    _OwnJobList.Add(jobMedia);	// add waitfordata for every file first

					_MasterCollection.Add(filePc.LoginMaster);
				}

                job.Finished += JobDownloadFinished;

			    _OwnJobList.Add(job);
			}

			_FilesDownloaded	= 0;

			// Example: three files that are all skipped leave the count at 0, and the job aborts
			// with NoData.
			if (_FilesToDownload == 0)										// nothing left to do
			{
				_Log.WriteError("Nothing left to download!");

                Abort(JobAbortReason.NoData);
				return;
			}

			// Local execution runs on its own thread and keeps the job alive until the thread
			// ends.
			if (_LocalExecution)
			{
				// never be done if called by PC, only via drivers
			    _KeepJobAlive = true;
			    StartLocal(_OwnJobList);
            }
            else													// remotely executed
            {
                foreach (Job j in _OwnJobList)
                {
                    AddSubJob(j);
                }
            }
		}

		private void StartLocal(CollectionJob ownJobList)
		{
			_DownloadList	= ownJobList;

			// fire and not forget, run in own thread because we use events where we must not wait
			_DownloadThread			= new Thread(DownloadThread);
			_DownloadThread.Name		= "SmartCom Download Thread";			
			_DownloadThread.Priority	= ThreadPriority.Highest;
			
			_DownloadThread.Start();

		}

		/// <summary>
		/// Thread for downloading
		/// </summary>
		private void DownloadThread()
		{
            _KeepJobAlive = true;

			if (_DownloadList != null)
			{
				_FilesDownloaded = 0;
				// Wait jobs are counted too, so from here the total includes them, not only the
				// downloads.
				_FilesToDownload = _DownloadList.Count;

				foreach (Job job in _DownloadList)
				{
					if (job.GetType() == typeof(JobMediaWaitForMaster))
					{
					    ComControl.GetInstance(1).AddJob(job);

						while (job.State == JobState.Created)
						{
							Thread.Sleep(_DefaultCancelTime);					
						}

						// A failed or cancelled master wait stops everything, because the
						// following downloads need that master.
						if (job.AbortReason != JobAbortReason.NoError)
						{
							Abort(job.AbortReason);
                            
							// no job left, we quit
							_KeepJobAlive = false;
							return;
						}
					}					
					else
					{
						AddSubJob(job);					
					}

					Thread.Sleep(1);	// wait a little for every job so others can get the cpu for responsiveness
				}
			}

            _KeepJobAlive = false;
		}

        internal override bool HandleReceivedSignal(CommandCode command, byte[] frame)
        {
            HandleReceivedSignalInSubJobs(command, frame);
            return true;
        }

	    /// <summary>
	    /// Combined progress over all files. Example: 1 of 4 done and the current file at 50% gives
	    /// 100*1/4 + 50/4 = 25 + 12 = 37.
	    /// </summary>
	    private void DownloadProgressIndication(int channel, int percent)
		{
			// Guards against division by zero.
			if (_FilesToDownload == 0)
			{
				_FilesToDownload = 1;
			}

			_PercentsDone = 100 * _FilesDownloaded / _FilesToDownload + percent / _FilesToDownload;

            ShotProgressIndicationEvent(_PercentsDone);

            if (FileTransferProgress != null)
            {
                try
                {
                    // Indexes the subjob list by the number of finished files, which assumes one
                    // subjob per file in order; an out-of-range index is caught below.
                    JobFileDownload job = _SubJobsList[_FilesDownloaded] as JobFileDownload;
                    if (job != null)
                    {
                        ShotFileProgress(job.File);
                    }
                }
                catch (Exception ex)
                {
                    SystemDebugLog.WriteLine("Invalid Subjob for casting:" + ex.Message);
                    _Log.WriteError("Invalid Subjob for casting:" + ex.Message);
                }
            }

            // Each progress update pushes back the cancel timer.
            FeedCancelTimer(10);
		}

		private void JobDownloadFinished(int channel, Job job)
		{
			if (_FilesToDownload == 0)
			{
				_FilesToDownload = 1;
			}

			if (job.AbortReason != JobAbortReason.NoError)
			{
                Abort(job.AbortReason);
				return;
			}
            else
            {
                JobFileDownload dl = job as JobFileDownload;
                if (dl != null)
                {
                    _Log.Write(dl.File.FullFileName+ " downloaded.");
                    PrintStatistics();
                    _DownloadedFiles.Add(dl.File);
                    // Percent is computed with the count before it is incremented. Example: the
                    // 2nd of 4 finishing gives 100*2/4 = 50.
                    _PercentsDone = 100 * (_FilesDownloaded + 1) / _FilesToDownload;

                    ShotFileProgress(dl.File);

                    _FilesDownloaded++;

                    ShotProgressIndicationEvent(_PercentsDone);
                }
            }

            // A cancel requested earlier is carried out only between files, once a download has
            // finished.
            if (CancelRequested)
            {
                Cancel();
            }
        }

		#region WaitForMasterCode

        /// <summary>
        /// Event dispatcher for master request
        /// </summary>
        /// <param name="args">args for master</param>
        /// <param name="sender">sender of event</param>
        private void jobMediaWaitForMaster_MasterRequired(MediaInsertEventArgs args, object sender)
        {
            _Log.Write("Master needed: " + args.RequestedMedia[0].ToString());

            MasterRequired(args, this);
        }

		private void jobMediaWaitForMaster_Finished(int channel, Job job)
		{
			JobMediaWaitForMaster jobWFM = job as JobMediaWaitForMaster;

			if (jobWFM != null)
			{
				// master found, get the full mastername info
				_MasterFound = jobWFM.Master;

				if (!_LocalExecution)
				{
					// for remote execution, our copy of the job was used, must remove that one
					_SubJobsList.Remove(job);
				}
			}
		}
		#endregion

        internal override void Abort(JobAbortReason reason)
        {
            base.Abort(reason);

            // Local jobs run through the control instance directly, so an abort must cancel them
            // there as well.
            if (_LocalExecution)
            {
                ComControl.GetInstance(1).CancelJobs();
            }
        }

        #region shots

        private void ShotFileProgress(FileBase file)
		{
			if (FileTransferProgress != null)
			{
				// progress
				PDFileInfo fileInfo = new PDFileInfo();

				fileInfo.LogicalName = file.FullFileName.ToString();
				fileInfo.Keyplan	 = file.Keyplan;
				fileInfo.Type		 = file.FileType;

				int currentFile = 0;
			    // Keeps the reported file number within 1..total after the last file has finished.
			    if (_FilesDownloaded < _FilesToDownload)
			    {
			        currentFile = _FilesDownloaded + 1;
			    }
			    else
			    {
			        currentFile = _FilesToDownload;
			    }

				FileTransferProgress(new FileProgressEventArgs(fileInfo, currentFile, _FilesToDownload, _PercentsDone));
			}
		}
		#endregion
	}
}

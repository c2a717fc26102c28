/*
 * Collects file information for one or more file types of a keyplan into Files, using one of two
 * paths chosen in Build. Normally it runs one core subjob per requested type, appends each
 * subjob's results when it finishes, and uses _FileTypeCounter to scale their progress into one
 * overall figure. With UseExtendedInformation set, it instead runs a single upload of the
 * directory listing and keeps only entries of the requested types. Received signals are passed to
 * the subjobs, and a subjob's abort reason is passed on to this job.
 */
using System;
using System.IO;
using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.SmartCom.Jobs
{
	/// <summary>
	/// Summary description for JobGetKeyplanFileInfo
	/// </summary>
	public class JobGetKeyplanFileInfo : JobFile
    {
        public event FileTransferProgressHandler    FileTransferProgress;

        private PdFileInfoCollection _FileInfoCollection;
    
        public PdFileInfoCollection Files
        {
            get { return _FileInfoCollection; }
        }

        private Definitions.enumFILETYPE[] _FileTypes;
        private int _FileTypeCounter;

        private bool _extendedInfos;
    	
    	public bool UseExtendedInformation
    	{
			get { return _extendedInfos; }
    		set { _extendedInfos = value; }
    	}

	    #region ctors

        /// <summary>
        /// Files stays null until Build creates a fresh collection, so the collection starts empty
        /// again on every build.
        /// </summary>
        public JobGetKeyplanFileInfo(Definitions.enumFILETYPE fileType0)
        {
            _FileInfoCollection = null;
            _FileTypes = new Definitions.enumFILETYPE[1];
            _FileTypes[0] = fileType0;
        }

        public JobGetKeyplanFileInfo(Definitions.enumFILETYPE fileType0, Definitions.enumFILETYPE fileType1)
        {
            _FileInfoCollection = null;
            _FileTypes = new Definitions.enumFILETYPE[2];
            _FileTypes[0] = fileType0;
            _FileTypes[1] = fileType1;
        }

        public JobGetKeyplanFileInfo(Definitions.enumFILETYPE[] fileTypes)
        {
            _FileTypes = fileTypes;
        }
        #endregion

        #region ToString
        public override string ToString()
		{
			return "JobGetKeyplanFileInfo";
		}
		#endregion ToString

        internal override void Build(int instance)
        {
            base.Build(instance);

            _FileInfoCollection = new PdFileInfoCollection();
            // The counter is 1-based and names the core subjob that is currently running; each
            // core subjob's finish advances it.
            _FileTypeCounter = 1;

            if (_FileTypes.Length == 0)
            {
                Abort(JobAbortReason.ParameterError);
                return;
            }

			if (_extendedInfos)
			{
				// upload dir instead
				JobFileUploadSeveral dirUpload = new JobFileUploadSeveral();
				// The directory listing is requested as a single file of the directory type for
				// this keyplan.
				dirUpload.Files.Add(new PDFileInfo(Keyplan, Definitions.enumFILETYPE.FT_FILETYPE_PD_DIR, "GET DIRECTORY"));
				dirUpload.Keyplan = Keyplan;
				dirUpload.Finished += jobDirUpload_Finished;
				dirUpload.MasterRequired += jobDirUpload_MasterRequired;
				dirUpload.ProgressIndication += jobDirUpload_ProgressIndication;

				AddSubJob(dirUpload);
			}
			else
			{
				foreach (Definitions.enumFILETYPE fileType in _FileTypes)
				{
					JobFileGetKeyplanFileInfoCore job = new JobFileGetKeyplanFileInfoCore(fileType);
					job.ProgressIndication += jobCore_ProgressIndication;
					job.Finished += jobCore_Finished;
					job.FileTransferProgress += jobCore_FileTransferProgress;
					job.Keyplan = Keyplan;

					AddSubJob(job);
				}
			}
		}

		private void jobDirUpload_ProgressIndication(int channel, int percent)
		{
			ShotProgressIndicationEvent(percent);
		}

		private void jobDirUpload_MasterRequired(MediaInsertEventArgs args, object sender)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		private void jobDirUpload_Finished(int channel, Job job)
		{
			JobFileUploadSeveral uploadFiles = job as JobFileUploadSeveral;
			if (uploadFiles != null)
			{
				// An empty upload, or a first file that is not a directory listing, aborts the job
				// with RemoteDataNotFound.
				if (uploadFiles.FilesUploaded.Length == 0)
				{
					Abort(JobAbortReason.RemoteDataNotFound);
					return; // nothing uploaded, nothing more to do
				}

				Kabafile.FilePdDirectory fileDir = uploadFiles.FilesUploaded[0] as Kabafile.FilePdDirectory;
				if (fileDir == null)
				{
					Abort(JobAbortReason.RemoteDataNotFound);
					return;	// not the right file ->something's wrong -> useless
				}

				// data is there, select what we need to have only -> we need only the reduced filetypes here
				foreach (PDFileInfo fileInfoDir in fileDir.DirInfo)
				{
					// An entry is added once for each requested type it matches, so a type listed
					// twice adds its entries twice.
					foreach (Definitions.enumFILETYPE requestedType in _FileTypes)
					{
						if (requestedType == fileInfoDir.Type)
						{
							_FileInfoCollection.Add(fileInfoDir);
						}
					}
				}
			}

			// An abort of the upload is passed on even after the filter above has already run.
			if (job.AbortReason != JobAbortReason.NoError)
			{
				Abort(job.AbortReason);
			}
		}

        protected override bool HandleLocal()
        {
            // Reports success without touching the local path; the data comes from the subjobs.
            return true;
        }

        internal override bool HandleReceivedSignal(CommandCode command, byte[] frame)
        {
            HandleReceivedSignalInSubJobs(command, frame);
            return true;
        }

        /// <summary>
        /// Each subjob covers an equal share of the total: with 2 types and the second subjob at 50
        /// percent, 50/2 is 25, plus 100*1/2 is 50, giving 75.
        /// </summary>
        private void jobCore_ProgressIndication(int channel, int percent)
        {
            // calculate progress for each subjob for all filetypes
            int progress = (percent / _FileTypes.Length) + (100 * (_FileTypeCounter -1) / _FileTypes.Length);

            if (Logger.IsOn)
            {
                Logger.Log(System.Reflection.MethodBase.GetCurrentMethod(), LogLevel.Trace,
                           progress.ToString() + "% /" +
                           percent.ToString() + " / " +
                           _FileTypeCounter.ToString() + " / " +
                           _FileTypes.Length.ToString());

            }


            ShotProgressIndicationEvent(progress);

            
        }

        private void jobCore_Finished(int channel, Job job)
        {
            JobFileGetKeyplanFileInfoCore core = job as JobFileGetKeyplanFileInfoCore;

        	// The counter advances before the results are copied, so any later progress is scaled
        	// for the next subjob.
        	_FileTypeCounter++;
            if (core != null)
            {
                foreach (PDFileInfo infos in core.Files)
                {
                    _FileInfoCollection.Add(infos);
                }
            }

			if (job.AbortReason != JobAbortReason.NoError)
			{
				Abort(job.AbortReason);
			}
    }

        /// <summary>
        /// The core's file progress is scaled by the counter: with 2 types and the core at 60
        /// percent, 60/2 is 30, and with a counter of 2 that gives 60.
        /// </summary>
        private void jobCore_FileTransferProgress(FileProgressEventArgs args)
        {
            // forward event with calculated progress taken from core progress
            // progress would step back
            int progress = (args.Progress / _FileTypes.Length) * _FileTypeCounter;

            if (FileTransferProgress != null)
            {
                FileProgressEventArgs newArgs = new FileProgressEventArgs(args.FileInfo, args.CurrentFileNb, args.TotalFileNb, progress);

                FileTransferProgress(newArgs);
            }
        }
    }
}

/*
 * Lists the files of one type held under the job's keyplan on the PD filesystem and gathers their
 * info into a collection. Build asks the device for the file count. The count reply sets the step
 * total and starts a chain of file-find requests by index. Each find reply adds its file info and
 * queues the next index until the per-type counter reaches the count. FileTransferProgress is
 * raised for each successful find reply. Files stays null until Build runs, because Build creates
 * the collection.
 */
using System;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Communication;

namespace Symelor.Garlenor.SmartCom.Jobs
{
	/// <summary>
	/// General class to request information from PD filesystem
	/// </summary>
	internal class JobFileGetKeyplanFileInfoCore : JobFile
    {
        #region Private members

		/// <summary>
		/// Created anew in each Build, so results from an earlier build are dropped; the
		/// constructor leaves it null.
		/// </summary>
		private	PdFileInfoCollection			_FileInfoCollection;
		private enumFILETYPE					_FileType;
		/// <summary>
		/// File count from the count reply; it bounds the chain of find requests.
		/// </summary>
		private int								_FileNb;
		/// <summary>
		/// Counts handled find replies and is passed to progress events.
		/// </summary>
		private UInt16							_FileCounter;
		private int                             _FileCounterPerFiletype;

		#endregion Private members

		#region Internal class members

		public	event FileTransferProgressHandler FileTransferProgress;

		public	PdFileInfoCollection Files
		{
			get { return _FileInfoCollection; }
		}

	    #endregion Internal class members

		public JobFileGetKeyplanFileInfoCore(enumFILETYPE fileType0)
		{
			_FileInfoCollection			= null;
			_FileType					= fileType0;
		}
        public override string ToString()
        {
            return "JobFileGetKeyplanFileInfoCore";
        }

		internal	override void	Build(Int32 instance)
		{
			// Fetch job instance and ID
			base.Build(instance);

			// Instantiate file info collection
			_FileInfoCollection = new PdFileInfoCollection();

			// A local path runs the job against the PC copy. HandleLocal here always returns true,
			// so the job is marked executed with an empty collection and no signal is sent.
			if (_LocalPath != null)
			{
				// This is a PC job (only debug)
				if (HandleLocal() == true)
				{
					// Local execution OK
					_JobState	= JobState.Executed;
				}
				else
				{
					// something went wrong (local file not found on PC
					Abort(JobAbortReason.LocalPathNotFound);
				}
			}
			else
			{
				// Large step count, number of files still unknown
				_Steps			= 0x00002710;

				// Request for number of files of selected type
				SignalKeyplanGetFileNb	sigKeyplanGetFileNb		= new SignalKeyplanGetFileNb();

				sigKeyplanGetFileNb.FileType					= _FileType;
				sigKeyplanGetFileNb.Keyplan						= this.Keyplan;

				_SignalListOut.Add(sigKeyplanGetFileNb);
			}
		}




		protected	override	bool HandleLocal()
		{
			return true;
		}

		internal	override	bool HandleReceivedSignal(Signal.CommandCode command, Byte[] frame)
		{
			switch(command)
			{
				case Signal.CommandCode.CommandKeyplanGetFileNb :
				{
					SignalKeyplanGetFileNb	sigKeyplanGetFileNb			= new SignalKeyplanGetFileNb();

					sigKeyplanGetFileNb.HandleReturn(frame);
					if (sigKeyplanGetFileNb.Status == Signal.CommandState.StatusOK)
                    {
                        _FileNb = sigKeyplanGetFileNb.FilesNb;
						// One step each for the progress trigger, the count request, every file
						// and the finish trigger; for example, 4 files give 1+1+4+1 = 7 steps.
						_Steps		 = 1		// only to trigger progress bar update
							+ 1 				// GetFileNb
							+ _FileNb			// GetFileInfo files
							+ 1;				// trigger for JobFinished 

						_FileCounter	= 0;
						_FileCounterPerFiletype = 0;

					    // For a non-negative count, _Steps is at least 3 here, so the request for
					    // index 0 is sent even when the count is 0; its reply then fails the guard
					    // below and queues nothing.
					    if (_Steps > 1)
					    {
					        SendInfoRequest(_FileType, 0);														// file info request
					    }
					}	
					else
					{
						switch(sigKeyplanGetFileNb.Status)
						{
							case Signal.CommandState.NoCfCard		:	Abort(JobAbortReason.NoCfCardInserted);			break;
							case Signal.CommandState.InvalidCfCard	:	Abort(JobAbortReason.InvalidCfCardInserted);	break;
							default									:	Abort(JobAbortReason.RemoteDataNotFound);		break;
						}
						// Error replies return before the signal is marked executed and before the
						// base handler runs.
						return true;
					}
				}
				break;

				case Signal.CommandCode.CommandFileFind :
					SignalFileFind	sigFileFind		= new SignalFileFind();

					sigFileFind.HandleReturn(frame);
				    // Only replies that arrive while fewer than _FileNb have been counted are
				    // stored and followed by a request. The last counted reply queues index
				    // _FileNb; its reply fails this check, so the chain stops there.
				    if (_FileCounterPerFiletype < _FileNb) { 
				        if (sigFileFind.Status == Signal.CommandState.StatusOK)
				        {
				            PDFileInfo	info		= sigFileFind.FileInfo;

				            info.Keyplan			= _Keyplan;	    // Just keyplan was missing
				            _FileInfoCollection.Add(info);
				        }
				        else
				        {
				            // A failed find is still counted, so the chain moves on to the next
				            // index.
				            _Log.WriteError("File not handled");
				        }

				        _FileCounter++;
				        _FileCounterPerFiletype++;
				        SendInfoRequest(_FileType, _FileCounterPerFiletype);												// Next file info request
				    }
				    // Raised for every successful reply, including the one past the guard; the
				    // last argument scales the handled count by 100.
				    if (this.FileTransferProgress != null && sigFileFind.Status == Signal.CommandState.StatusOK)
				    {
				        this.FileTransferProgress(new FileProgressEventArgs(sigFileFind.FileInfo, _FileCounter, _FileNb, 100 * _FileCounter));
				    }
                    break;

				default :
					_Log.WriteError("Unhandled signal: "+command);
					break;
			}

			_ActualSignal.State			= Signal.SignalState.Executed;

			base.HandleReceivedSignal(command, frame);

			return true;		// handled
		}

        #region Private supporting methods

        /// <summary>
        /// Queues a find request for the file at the given position among files of that type under
        /// the current keyplan; the index is cast to UInt16.
        /// </summary>
        private void SendInfoRequest(enumFILETYPE fileType, int index)
        {
            SignalFileFind sigFileFind = new SignalFileFind();

            sigFileFind.FileType = fileType;
            sigFileFind.Index = (UInt16)index;
            sigFileFind.Keyplan = Keyplan;

            _SignalListOut.Add(sigFileFind);
        }

        #endregion
    }
}

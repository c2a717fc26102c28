/*
 * Reads one file from the memory card under the job's keyplan and turns its bytes into a typed
 * file object exposed as File. Build queues a read-only open. The open reply splits the file size
 * into linear read requests sized to the link's maximum payload, and each read reply appends its
 * bytes to a buffer. Once every request sent has a matching reply, a close is queued, and the
 * close reply triggers parsing of the buffer. With a local path, the file is loaded from the PC
 * keyplan folder instead, and the Type property chooses the class.
 */
using System;
using System.IO;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;

namespace Symelor.Garlenor.SmartCom.Jobs
{
	/// <summary>
	/// Custom job to upload a file from memory card
	/// </summary>
	[Serializable()]
	internal class JobFileUpload : JobFile
	{
		#region Private fields

		/// <summary>
		/// Set after parsing; the concrete class depends on the file type.
		/// </summary>
		private FileBase				_File;
		private ActuatorName			_FileName;
		/// <summary>
		/// Buffer sized from the open reply and filled in order as read replies arrive.
		/// </summary>
		private	byte[]					_FileData;
		/// <summary>
		/// Next write position in _FileData, advanced by the copy helper through ref.
		/// </summary>
		private int                     _WriteIndex;
		private enumFILETYPE			_FileType;

		#endregion Private fields

		#region Public properties

		public FileBase File
		{
			get { return _File; }
		}


		public ActuatorName LogicalName
		{
			get { return _FileName; }
			set { _FileName = value; }
		}

		public enumFILETYPE Type
		{
			get { return _FileType; }
			set { _FileType = value; }
		}

		internal byte[] BinaryFileData
		{
			get { return _FileData; }
		}

		#endregion Public properties

		#region Construction

		
		public JobFileUpload()
		{
		}

		#endregion Construction

		#region Member Functions

        public override string ToString()
        {
            return "JobFileUpload";
        }

		internal override void Build(Int32 instance)
		{
			base.Build(instance);

			if (_LocalPath != null)
			{
				// This is debug case running this file transfer on PC (only)
				if (HandleLocal() == true)
				{
					// Local execution OK
					_JobState = JobState.Executed;
					// The local case signals completion at once, because this branch queues no
					// device request.
					ShotFinishedEvent();
				}
				else
				{
					// something went wrong (local file not found on PC
					Abort(JobAbortReason.LocalPathNotFound);
				}
			}
			else
			{
				// Standard case for this job
				SignalFileOpen	sigFileOpen		= new SignalFileOpen();

				// The device opens the file by its logical name string and numeric type under the
				// keyplan, read-only.
				sigFileOpen.FileName			= _FileName.ToString();
				sigFileOpen.FileType			= (Byte)_FileType;
				sigFileOpen.Keyplan				= _Keyplan;
				sigFileOpen.Access				= PDFileAccess.Read;

				_SignalListOut.Add(sigFileOpen);

				// Large step count, number of steps still unknown
				_Steps = 10000;
			}
		}



		protected override bool HandleLocal()
		{
			// The path uses the database form of the type to build the FAT file name inside the
			// keyplan folder.
			enumFILETYPE	dbFileType		= GetDbFileType(_FileType);
            string			path			= Path.Combine( GetKeyplanPath(), GetFATNameFromLogicalName(dbFileType, _FileName.ToString()));
			if (base.HandleLocal() == true)
			{
				// A missing keyplan folder or an empty path fails the local run, which Build turns
				// into an abort.
				if (KeyplanExits() == false || path.Length == 0)
				{
					return false;
				}

				try
				{
					// Unlike CreateFile, the local path picks the class from the Type property,
					// not from data inside the file.
					switch(_FileType)
					{
						case enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG	:
							_File	= new	FileActuatorElolegicConfig();			break;

						case enumFILETYPE.FT_FILETYPE_ACT_ELO_PARTIAL	:
							_File	= new	FileActuatorElolegicPartialConfig();	break;

						case enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG	:
							_File	= new	FileActuatorElostarConfig();			break;

						case enumFILETYPE.FT_FILETYPE_ACT_EST_PARTIAL	:
							_File	= new	FileActuatorElostarPartialConfig();	break;

						case enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK :
							_File	= new	FileActuatorElolegicTraceback();		break;

						case enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK :
							_File	= new	FileActuatorElostarTraceback();		break;

						case enumFILETYPE.FT_FILETYPE_ACT_EST_SUMMARY	:
							_File	= new	FileActuatorElostarInfo(enumFILETYPE.FT_FILETYPE_ACT_EST_SUMMARY); break;

						case enumFILETYPE.FT_FILETYPE_ACT_EST_INFO :
							_File	= new	FileActuatorElostarInfo(enumFILETYPE.FT_FILETYPE_ACT_EST_INFO); break;

						case enumFILETYPE.FT_FILETYPE_ACT_ELO_SUMMARY:
							_File	= new FileActuatorElolegicInfo(enumFILETYPE.FT_FILETYPE_ACT_ELO_SUMMARY); break;

						case enumFILETYPE.FT_FILETYPE_ACT_ELO_INFO :
							_File	= new	FileActuatorElolegicInfo(enumFILETYPE.FT_FILETYPE_ACT_ELO_INFO); break;

						case enumFILETYPE.FT_FILETYPE_ACT_EXOS_VN_CONFIG:
							_File	= new	FileActuatorExosVNetConfig();			break;

						case enumFILETYPE.FT_FILETYPE_PD_DIR :
							_File	= new FilePdDirectory();						break;

						// Unsupported types abort with a parameter error here, and Build then also
						// aborts for the failed local run.
						default :
							Abort(JobAbortReason.ParameterError);
							return false;
					}
					return _File.Load(path);
				}
				catch
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}


		internal	override	bool HandleReceivedSignal(Signal.CommandCode command, Byte[] frame)
		{
			switch(command)
			{
				case Signal.CommandCode.CommandFileOpen :
					SignalFileOpen	sigFileOpen		= new SignalFileOpen();

					sigFileOpen.HandleReturn(frame);
					// Every reply is stored, so the counts of the in and out lists can be compared
					// to detect the last read.
					_SignalListIn.Add(sigFileOpen);						// collects all in requests
					// A zero-size file takes the error branch, where the status switch aborts with
					// the remote-data reason even when the status itself is OK.
					if (sigFileOpen.Status == Signal.CommandState.StatusOK && sigFileOpen.FileSize > 0)
					{
						// Read data from drive
						SignalLinearRead[]	lrsFile	= SignalLinearRead.FragmentRequest(	sigFileOpen.Channel,
																							0,
							                                                           (UInt32) sigFileOpen.FileSize, 
																							        ComDataLink.GetInstance(_ComControlInstance).MaxPayloadLength);
						_Log.Write("Adding "+lrsFile.Length.ToString()+" Read requests");

						// Steps count the open, each read and the close; for example, 4 read
						// requests give 6 steps.
						_Steps					= 2 +  lrsFile.Length;

						foreach (SignalLinearRead sig in lrsFile)
						{
							_SignalListOut.Add(sig);
						}

						// Construct local array
						_FileData		= new byte[sigFileOpen.FileSize];
						_WriteIndex     = 0;
					}
					else
					{
						switch(sigFileOpen.Status)
						{
							case Signal.CommandState.NoCfCard		:	Abort(JobAbortReason.NoCfCardInserted);			break;
							case Signal.CommandState.InvalidCfCard	:	Abort(JobAbortReason.InvalidCfCardInserted);	break;
							default									:	Abort(JobAbortReason.RemoteDataNotFound);		break;
						}
						return true;
					}
					break;

				case Signal.CommandCode.CommandLinearRead :
					SignalLinearRead	sigLinRead			= new SignalLinearRead();
					sigLinRead.HandleReturn(frame);
					_SignalListIn.Add(sigLinRead);										// collects all in requests
					
					// Any failed read aborts the whole upload; no retry is made.
					if (sigLinRead.Status != Signal.CommandState.StatusOK)
					{
						Abort(JobAbortReason.RemoteAccessDenied);
						return true;					
					}

					try
					{
						// Copy data to store them locally (1:1 copy)
						SystemLib.ArrayToArray(_FileData, ref _WriteIndex, sigLinRead.Data);
					}
					catch 
					{
						Abort(JobAbortReason.AnyReason);
						return true;					
					}

					// Out holds the open plus every read, and In gains one entry per reply, so the
					// difference is the number of reads still outstanding.
					Int32	readChunks		= _SignalListOut.Count - _SignalListIn.Count;
					
					_Log.Write(readChunks.ToString()+" Read requests pending");

					// Last one?
					if (_SignalListOut.Count == _SignalListIn.Count)
					{
						// Reached once In matches Out. For example, an open plus 4 reads makes 5
						// out, which the fourth read reply matches. The close goes to the channel
						// the reads used.
						SignalFileClose	sigFileClose	= new SignalFileClose();
						sigFileClose.Channel			= sigLinRead.Channel;

						_SignalListOut.Add(sigFileClose);
					}

					break;

				case Signal.CommandCode.CommandFileClose :
					// Parsing waits for the close reply, which is only requested after every read
					// has been copied into the buffer.
					CreateFile();		// from Byte[]
					break;

				default :
					_Log.WriteError("Unhandled signal: "+command);
					break;
			}

			
			_ActualSignal.State			= Signal.SignalState.Executed;

			base.HandleReceivedSignal(command, frame);

			return true;		// handled
		}

		private void CreateFile()
		{
			try
			{
				// The class is chosen by the type read from the received bytes, not by the Type
				// property; the summary and info types share one info class per family.
				switch(FileBase.GetFileInfo(_FileData).FileType)
				{
					case enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG :
						 _File	= new FileActuatorElolegicConfig();
						 // A Load that returns false aborts with a file error, while _File still
						 // holds the new object.
						 if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						 break;

					case enumFILETYPE.FT_FILETYPE_ACT_ELO_PARTIAL :
						_File	= new FileActuatorElolegicPartialConfig();
						if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						break;

					case enumFILETYPE.FT_FILETYPE_ACT_ELO_SUMMARY :
						_File	= new FileActuatorElolegicInfo();			
						if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						break;

					case enumFILETYPE.FT_FILETYPE_ACT_ELO_INFO :
						_File	= new FileActuatorElolegicInfo();			
						if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						break;

					case enumFILETYPE.FT_FILETYPE_ACT_EST_SUMMARY :
						_File	= new FileActuatorElostarInfo();			
						if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						break;

					case enumFILETYPE.FT_FILETYPE_ACT_EST_PARTIAL :
						_File	= new FileActuatorElostarPartialConfig();
						if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						break;

					case enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK :
						_File	= new FileActuatorElolegicTraceback();
						if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						break;

					case enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK :
						_File	= new FileActuatorElostarTraceback();
						if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						break;

					case enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG :
						_File	= new FileActuatorElostarConfig();
						if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						break;

					case enumFILETYPE.FT_FILETYPE_ACT_EST_INFO :
						_File	= new FileActuatorElostarInfo();			
						if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						break;

					case enumFILETYPE.FT_FILETYPE_ACT_EXOS_VN_CONFIG :
						_File	= new Symelor.Garlenor.Kabafile.FileActuatorExosVNetConfig();
						if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						break;

					case enumFILETYPE.FT_FILETYPE_PD_DIR :
						_File	= new FilePdDirectory();
						if (!_File.Load(_FileData)) Abort(JobAbortReason.FileError);
						break;

					// Types without a parser abort with a parameter error after their type is
					// logged.
					default :
						_Log.WriteError("Filetype not supported yet!!! Type: "+Symelor.Garlenor.Kabafile.FileBase.GetFileInfo(_FileData).FileType );
						Abort(JobAbortReason.ParameterError);
						break;
				}
			}
			catch (Exception e)
			{
				// open file does not exist or any other rase condition
				_Log.WriteError("Error while creating File (" + _FileType + "): " + e.Message);

				// Any exception, including one from reading the type from the data, aborts with a
				// file error; the log shows the Type property, which can differ from the type in
				// the data.
				Abort(JobAbortReason.FileError);
			}
		}
	}
		#endregion Member functions
}

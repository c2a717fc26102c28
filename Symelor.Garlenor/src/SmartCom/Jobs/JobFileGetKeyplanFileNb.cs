/*
 * Asks the device how many files of one type exist under a keyplan and exposes the count as
 * FileNb. The constructor builds a single count signal, and the Keyplan and FileType setters write
 * straight into it. They must therefore be set before Build queues that signal. With a local path,
 * the count comes instead from a PdFileDb on the PC.
 */
using System;
using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Data;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;

namespace Symelor.Garlenor.SmartCom.Jobs
{
	/// <summary>
	/// General class to request information from PD filesystem
	/// </summary>
	[Serializable]
	public class JobFileGetKeyplanFileNb : JobFile
	{
		#region Private members

		private	 SignalKeyplanGetFileNb			_SigGetFileNb;
		private	 enumFILETYPE					_FileType;
		private	 int							_FileNb;

		#endregion

		#region Internal class members

		public		override string Keyplan
		{
			get { return _SigGetFileNb.Keyplan; }		
			set 
			{ 
				// Kept in both the signal and the job field, because HandleLocal reads _Keyplan
				// rather than the signal.
				_SigGetFileNb.Keyplan = value;		
				_Keyplan = value; 
			}		
		}

		public	enumFILETYPE FileType
		{
			get { return _SigGetFileNb.FileType;		}										// Just for this job
			set 
			{ 
				_SigGetFileNb.FileType = value;
				_FileType = value; 
			}
		}

		public	int FileNb
        {
			get { return _FileNb;      }
        }

        #endregion

        #region Construction

		public JobFileGetKeyplanFileNb()
		{
			_SigGetFileNb	= new SignalKeyplanGetFileNb();
		}

		#endregion

		#region Member functions

        public override string ToString()
        {
            return "JobFileGetKeyplanFileNb";
        }

		internal	override	void	Build(int instance)  
		{
			base.Build(instance);
			
			if (_LocalPath != null)	
			{
				if (HandleLocal())
				{
					_JobState = JobState.Executed;
				}
				else
				{
					Abort(JobAbortReason.LocalPathNotFound);
				}
				// The local path returns before the signal is queued, so no device request is
				// made.
				return;
			}

			// one response only
			_Steps		= 1;
			
			_SignalListOut.Add(_SigGetFileNb);
		}

		protected	override	bool HandleLocal()
		{
			bool	result		= base.HandleLocal();

			if (result == true)
			{
				// Open local file system
				PdFileDb pdFileDb		= new PdFileDb(_LocalPath, _Keyplan, _FileType);
				// The count is the number of entries the local database finds for the keyplan and
				// type.
				_FileNb					= pdFileDb.FileEntries.Length;
			}

			return result;
		}


		internal	override	bool HandleReceivedSignal(Signal.CommandCode command, Byte[] frame)
		{
			switch(command)
			{
				case Signal.CommandCode.CommandKeyplanGetFileNb :
				{
					_SigGetFileNb.HandleReturn(frame);
					// Copied whatever the reply status is; an error reply raises no abort here.
					_FileNb					= _SigGetFileNb.FilesNb;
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

		#endregion
	}
}

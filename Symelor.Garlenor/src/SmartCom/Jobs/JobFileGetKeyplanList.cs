/*
 * Reads the drive's keyplans one entry at a time and collects names and designations into
 * KeyplanList; Keyplans returns the same collection. Build requests entry 0. Each successful reply
 * adds its entry, and the next index is requested while the counter is below the total that reply
 * reports. The first reply also replaces the placeholder step count with that total. Error
 * statuses abort the job with a reason picked from the status.
 */
using System;
using Symelor.Garlenor.SmartCom.Communication;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.SmartCom.Jobs
{
	/// <summary>
	/// General class to request basic statistical information from PD filesystem
	/// </summary>
	[Serializable]
	public class JobFileGetKeyplanList : JobFile
	{
		#region Private members

		/// <summary>
		/// Index of the next entry to request; a value of 0 also marks a reply as the first one.
		/// </summary>
		private	Int32						_KeyplanCounter;
		private	PdKeyplanInfoCollection		_KeyplanList;
		private	const string				FileKeyplanInfo			= @"$KEYPLAN.INI";
		#endregion Private members


		#region Internal class members

		public Symelor.Garlenor.SmartCom.Data.PdKeyplanInfoCollection	KeyplanList
		{
			get { return _KeyplanList;		}
		}

		public Symelor.Garlenor.SmartCom.Data.PdKeyplanInfoCollection Keyplans
		{
			get { return _KeyplanList; }
		}
		#endregion

		#region Construction

		public JobFileGetKeyplanList()
		{
			_KeyplanList			= new PdKeyplanInfoCollection();
            
		}

		#endregion

		#region Member functions

        public override string ToString()
        {
            return "JobFileGetKeyplanList";
        }

		internal	override	void	Build(int instance)  
		{
			base.Build(instance);
			
			// Placeholder until the first reply gives the real keyplan count.
			_Steps					= Int32.MaxValue;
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
				// Request for first keyplan of the drive
				_KeyplanCounter					= 0;
				_SignalListOut.Add(new SignalDriveGetKeyplanList(_KeyplanCounter));
			}
		}




		protected	override	bool HandleLocal()
		{
			// For Testing purposes only
			if (base.HandleLocal() == true)
			{
				try
				{
					PdKeyplanDb pdKeyplanDb		= new PdKeyplanDb(_LocalPath);
					// Replaces the constructor's empty collection with the one read from the local
					// path; any exception while reading reports failure.
					_KeyplanList				= pdKeyplanDb.KeyplanInfo;
				}
				catch
				{
					return	false;
				}
				
				return true;
			}

			return false;
		}

		internal	override	bool HandleReceivedSignal(Signal.CommandCode command, Byte[] frame)
		{
			switch(command)
			{
				case Signal.CommandCode.CommandDriveGetKeyplanList :
				{
					SignalDriveGetKeyplanList		sigDriveGetKeyplanList		= new SignalDriveGetKeyplanList();

					sigDriveGetKeyplanList.HandleReturn(frame);
					if (sigDriveGetKeyplanList.Status == Signal.CommandState.StatusOK)
					{
						if (_KeyplanCounter == 0)
						{
							// Only the first reply sets the step total; for example, a total of 3
							// gives 3 steps.
							_Steps				= sigDriveGetKeyplanList.KeyplanNb;
						}

						// Entries without a name are skipped but still counted, so the index still
						// advances.
						if (sigDriveGetKeyplanList.KeyplanName != null)
						{
							string			keyplanName		= JobFile.TrimString(sigDriveGetKeyplanList.KeyplanName);
                            string          keyplanDesignation = JobFile.TrimString(sigDriveGetKeyplanList.Designation);
                            // An empty designation falls back to the keyplan name, so every entry
                            // has a label.
                            if (keyplanDesignation.Length == 0)
                            {
                                keyplanDesignation = keyplanName;
                            }
							_KeyplanList.Add(new PDKeyplanInfo(keyplanName, keyplanDesignation));
						}
						_KeyplanCounter++;

						// Each reply's own total decides whether to continue. With a total of 3,
						// indices 0, 1 and 2 are requested, and the third reply leaves the counter
						// at 3, which ends the chain. A total of 0 ends it after the first reply.
						if (_KeyplanCounter < sigDriveGetKeyplanList.KeyplanNb)
						{
							// Request for next one 
							_SignalListOut.Add(new SignalDriveGetKeyplanList(_KeyplanCounter));
						}
					}
					else
					{
						switch(sigDriveGetKeyplanList.Status)
						{
							case Signal.CommandState.NoCfCard		:	Abort(JobAbortReason.NoCfCardInserted);			break;
							case Signal.CommandState.InvalidCfCard	:	Abort(JobAbortReason.InvalidCfCardInserted);	break;
							default									:	Abort(JobAbortReason.RemoteDataNotFound);		break;
						}
						// Returns before marking the signal executed or calling the base handler.
						return true;
					}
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

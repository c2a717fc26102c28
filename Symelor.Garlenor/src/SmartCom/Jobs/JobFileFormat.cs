/*
 * Formats a CF card in one of two ways. Remotely, it sends one drive-format request and maps the
 * device's status reply to an abort reason. When a local path is set, it wipes that directory on a
 * background thread and recreates a default keyplan database and two empty file databases in it.
 * The local thread raises progress from 0 to 100 as it works and keeps the job alive through
 * _KeepJobAlive until it ends.
 */
using System;
using System.IO;
using System.Threading;
using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom.Data;

namespace Symelor.Garlenor.SmartCom.Jobs
{
	/// <summary>
	/// Summary description for JobFileFormat
	/// </summary>
	[Serializable]
	public class JobFileFormat : JobFile
	{
		#region vars
		private SignalDriveFormat			_SignalDriveFormat;
		private Thread						_FormatThread;
		#endregion vars

		#region properties
        /// <summary>
        /// Label is stored on the outgoing signal. When a reply arrives, that signal is rebuilt
        /// from the reply frame, so later reads come from the new object.
        /// </summary>
        [System.ComponentModel.Category("CF Card")]
        public string Label
		{
			get { return _SignalDriveFormat.Name; }
			set { _SignalDriveFormat.Name = value; }
		}
		#endregion

		public JobFileFormat()
		{
			_SignalDriveFormat	= new SignalDriveFormat();
		}

		#region ToString
		public override string ToString()
		{
			return "JobFileFormat";
		}
		#endregion ToString

		internal override void Build(int instance)
		{
			base.Build(instance);

			// With a local path, the job is marked executed as soon as the thread starts and no
			// signal is queued; the thread keeps the job alive on its own.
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
				return;
			}

			_Steps = 0;		

			_SignalListOut.Add(_SignalDriveFormat);
			_Steps++;
		}

		protected override bool HandleLocal()
		{
			if (base.HandleLocal())
			{
				// The thread is started only when the base check of the local path succeeds;
				// otherwise Build aborts with LocalPathNotFound.
				_FormatThread = new Thread(FormatThread);
                _FormatThread.Name = "SmartCom Format Thread";
				_FormatThread.Priority = ThreadPriority.BelowNormal;
				
                _FormatThread.Start();
                return true;
			}

			return false;
		}

		private void FormatThread()
		{
			_KeepJobAlive = true;

			DirectoryInfo di = new DirectoryInfo(_LocalPath);

            DirectoryInfo[] dirs;
            try
            {
                // If the folder cannot be listed, the thread ends without raising more progress or
                // creating the databases.
                dirs = di.GetDirectories("*.*");
            }
            catch (Exception ex)
            {
                SystemDebugLog.WriteLine("Failed to read " + _LocalPath + ": " + ex.Message);
                _Log.WriteError("Failed to read " + _LocalPath + ": " + ex.Message);
                _KeepJobAlive = false;
                return;
            }
            int totalDirs = dirs.Length;
            int countDirs = 0;
            foreach (DirectoryInfo dir in dirs)
            {
                try
                {
                    dir.Delete(true);
                }
                catch (Exception)
                {
                    SystemDebugLog.WriteLine("Failed to delete " + dir.FullName);
                    _Log.WriteError("Failed to delete " + dir.FullName);
                }
                countDirs++;
                // Deleting directories fills 0 to 80 percent using integer math: with 3 folders,
                // after the second one 2*100/3 is 66 and 66*80/100 is 52.
                ShotProgressIndicationEvent(countDirs * 100 / totalDirs * 80 / 100);
            }


            FileInfo[] files;
            try
            {
                files = di.GetFiles("*.*");
            }
            catch (Exception ex)
            {
                SystemDebugLog.WriteLine("Failed to read " + _LocalPath + ": " + ex.Message);
                _Log.WriteError("Failed to read " + _LocalPath + ": " + ex.Message);
                _KeepJobAlive = false;
                return;
            }
			int totalFiles = files.Length;
			int countFiles = 0;
			foreach(FileInfo file in files)
			{
				try
				{
					// Attributes are reset first so that read-only or hidden files can be deleted;
					// a file that still fails is logged and skipped.
					file.Attributes = FileAttributes.Normal;
					file.Delete();
				}
				catch (Exception)
				{
					SystemDebugLog.WriteLine("Failed to delete " + file.FullName);
					_Log.WriteError("Failed to delete " + file.FullName);
				}
				countFiles++;			
				// Deleting files fills 80 to 90 percent: with 4 files, after the first one 1*100/4
				// is 25 and 25*10/100 is 2, giving 82.
				ShotProgressIndicationEvent(80 + countFiles * 100 / totalFiles * 10 / 100);
			}
				
			try
			{

                // An error in this block is only logged, so the thread still clears _KeepJobAlive
                // at the end and no abort is raised.
                PdKeyplanDb kpdb = new PdKeyplanDb();

                kpdb.AddKeyplan(new PDKeyplanInfo(PDKeyplanInfo.DefaultKeyplanName, "Default", DirectoryDefault));

                kpdb.Save(Path.Combine(_LocalPath, "$KPLAN.KDB"));
				ShotProgressIndicationEvent(90);
				
				Directory.CreateDirectory(Path.Combine(_LocalPath, DirectoryDefault));
				PdFileDb.CreateNewDb(Path.Combine(_LocalPath, DirectoryDefault), Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG);
				PdFileDb.CreateNewDb(Path.Combine(_LocalPath, DirectoryDefault), Definitions.enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK);

                ShotProgressIndicationEvent(100);
            }
            catch (Exception ex)
            {
                SystemDebugLog.WriteLine("Error while creating DB's: " + ex.Message);
                _Log.WriteError("Error while creating DB's: " + ex.Message);
            }
      
            _KeepJobAlive = false;
		}
	
		internal override bool HandleReceivedSignal(Signal.CommandCode command, byte[] frame)
		{
			if (command == Signal.CommandCode.CommandDriveFormat)
			{
				_SignalDriveFormat = new SignalDriveFormat();
				_SignalDriveFormat.HandleReturn(frame);

				#region check for errors
				// Any status other than OK aborts the job, but the signal is still marked executed
				// and passed to the base class below.
				if (_SignalDriveFormat.Status != CommandState.StatusOK)
				{
				    switch (_SignalDriveFormat.Status)
				    {
				        case CommandState.CfError:
				        case CommandState.NoCfCard:
				            Abort(JobAbortReason.NoCfCardInserted);
				            break;
				        case CommandState.InvalidCfCard:
				            Abort(JobAbortReason.InvalidCfCardInserted);
				            break;
				        default:
				            Abort(JobAbortReason.RemoteAccessDenied);
				            break;
				    }
				}
				#endregion

			}
			else
			{
				_Log.WriteError("Unhandled signal: " + command.ToString());
			}

			_ActualSignal.State = SignalState.Executed;
			base.HandleReceivedSignal(command, frame);
			return true;
		}
	}
}

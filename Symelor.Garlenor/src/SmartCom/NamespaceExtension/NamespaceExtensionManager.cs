/*
 * Presents the keyplans and files held on the Pd as a tree of EntryData items keyed by freshly
 * generated GUIDs, and moves files to and from it. Each device operation follows one pattern:
 * ConnectToPd connects if needed and reads the Cf timestamp, a job is queued and executed through
 * SmartComInterface, the caller polls the job's State until it leaves JobInWork, and
 * DisconnectFromPd ends the session. UpdateKeyplans has to run before keyplans can be found by
 * GUID or by name.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.SmartCom.Data;
using Symelor.Garlenor.SmartCom.Jobs;
using static Symelor.Garlenor.SmartCom.Jobs.Job;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using System.Threading;
using System.Drawing;
using System.IO;
using System.Reflection;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.SmartCom;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.SmartCom.NamespaceExtension
{
    public class NamespaceExtensionManager
    {
        /// <summary>
        /// GUIDs of the keyplan entries, in the order the device listed them.
        /// </summary>
        List<Guid> _KeyplanGuidList;
        /// <summary>
        /// Maps a keyplan designation to its entry GUID; DownloadFile uses it to tell whether a
        /// file belongs to a keyplan not yet listed.
        /// </summary>
        Dictionary<String, Guid> _KeyplanNameDictionary;
        /// <summary>
        /// All entries, keyplans and the files under them, by GUID; a keyplan's EntryData.SubList
        /// holds the GUIDs of its file entries.
        /// </summary>
        Dictionary<Guid, EntryData> _DataTable;
		ConfigBase _Config;
		SmartComInterface _SmartCom;
        SystemLog _Log;
        /// <summary>
        /// Cf timestamp read by the last ConnectToPd that actually connected; UpdateKeyplanFiles
        /// compares it with each entry's Timestamp.
        /// </summary>
        UInt32 _CfTimestamp;

        public List<Guid> KeyplanGuidList { get { return _KeyplanGuidList; } }
        public Dictionary<Guid, EntryData> DataTable { get { return _DataTable; } }

        public NamespaceExtensionManager()
        {
            _KeyplanGuidList = new List<Guid>();
            _KeyplanNameDictionary = new Dictionary<string, Guid>();
            _DataTable = new Dictionary<Guid, EntryData>();
            _Config = new ConfigUsb();
            SmartComInterface.SetDynamicProperties(null);
            _SmartCom = SmartComInterface.GetInstance();
            _Log = new SystemLog(0, "NEM");
        }

		/// <summary>
		/// Rebuilds the keyplan list from the device. Earlier keyplan entries are dropped from
		/// _DataTable first, but the file entries referenced by their SubLists are not removed
		/// here. Every keyplan gets a new GUID, so keys handed out before the call no longer
		/// resolve afterwards.
		/// </summary>
		public bool UpdateKeyplans()
		{
			foreach (Guid g in KeyplanGuidList)
			{
				_DataTable.Remove(g);
			}
			KeyplanGuidList.Clear();
			_KeyplanNameDictionary.Clear();

			if (!ConnectToPd())
			{
				return false;
			}
            
			JobFileGetKeyplanList jobKeyplanList = new JobFileGetKeyplanList();
			_SmartCom.AddJob(jobKeyplanList);
			_SmartCom.ExecuteJobs();
			// Polls every 250 ms until the job leaves JobInWork; this wait has no deadline.
			while (jobKeyplanList.State == JobState.JobInWork)
			{
				Thread.Sleep(250);
			}
			// An aborted listing leaves the keyplan list empty and returns false after
			// disconnecting.
			if (jobKeyplanList.AbortReason != Job.JobAbortReason.NoAbort)
			{
				if (Logger.IsOn)
				{
					Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Reading keyplans aborted: " + jobKeyplanList.AbortReason.ToString());
				}
				DisconnectFromPd();
				return false;
			}
			foreach (PDKeyplanInfo pdKeyplaninfo in jobKeyplanList.KeyplanList)
			{
				Guid guidKeyplan = Guid.NewGuid();
                _DataTable.Add(guidKeyplan, new EntryData(pdKeyplaninfo.Designation, FolderAttributes.SFGAO_FILESYSANCESTOR | FolderAttributes.SFGAO_FOLDER | FolderAttributes.SFGAO_FILESYSTEM | FolderAttributes.SFGAO_BROWSABLE, null));
				KeyplanGuidList.Add(guidKeyplan);
				// Dictionary.Add throws if two keyplans share the same designation.
				_KeyplanNameDictionary.Add(pdKeyplaninfo.Designation, guidKeyplan);
			}
			DisconnectFromPd();

			return true;
		}

		/// <summary>
		/// Fills entry.SubList with the files of keyplan entry.Name. A refresh happens when the
		/// list was never loaded, when forced, or when the entry's stamp is older than the Cf
		/// timestamp: with entry.Timestamp 5 and _CfTimestamp 7 the old file entries are removed
		/// and reloaded, and with both at 7 the cached list is kept. Once connected it returns true
		/// even if the directory job aborted.
		/// </summary>
		public bool UpdateKeyplanFiles(EntryData entry, bool forced)
		{
			if (entry == null)
			{
				return false;
			}

			if (!ConnectToPd())
			{
				return false;
			}

			bool doRefresh = false;

			if (entry.SubList == null)
			{
				entry.SubList = new List<Guid>();
				doRefresh = true;
			}
			else if (entry.Timestamp < _CfTimestamp | forced)
			{
				doRefresh = true;
				foreach (Guid g in entry.SubList)
				{
					_DataTable.Remove(g);
				}
				entry.SubList.Clear();
			}
			if (doRefresh)
			{
				JobFileUploadSeveral jobDirUpload = new JobFileUploadSeveral();
                // A single directory-type PDFileInfo for the keyplan makes the upload job return
                // the keyplan's directory listing.
                jobDirUpload.Files.Add(new PDFileInfo(entry.Name, enumFILETYPE.FT_FILETYPE_PD_DIR, "GET DIRECTORY"));
				jobDirUpload.Keyplan = entry.Name;
				jobDirUpload.MasterRequired += new InsertMediaDelegate(jobDirUpload_MasterRequired);
				_SmartCom.AddJob(jobDirUpload);
				_SmartCom.ExecuteJobs();
				while (jobDirUpload.State == JobState.JobInWork)
				{
					Thread.Sleep(250);
				}
				if (jobDirUpload.AbortReason == Job.JobAbortReason.NoAbort)
				{
					FilePdDirectory fileKeyplanDir = jobDirUpload.FilesUploaded[0] as FilePdDirectory;
					
					foreach (PDFileInfo fileInfo in fileKeyplanDir.DirInfo)
					{
						Guid guidFile = Guid.NewGuid();
						EntryData.DataType type = EntryData.DataType.Unknown;
						// Only the five listed actuator file types are kept; FT_FILETYPE_ACT_RES
						// and any other type stay Unknown and get no entry.
						switch (fileInfo.Type)
						{
							case enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG:
								type = EntryData.DataType.ConfigurationElolegic;
								break;
							case enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK:
								type = EntryData.DataType.TracebackElolegic;
								break;
							case enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG:
								type = EntryData.DataType.ConfigurationElostar;
								break;
							case enumFILETYPE.FT_FILETYPE_ACT_EST_TRACEBACK:
								type = EntryData.DataType.TracebackElostar;
								break;
                            case enumFILETYPE.FT_FILETYPE_ACT_EXOS_VN_CONFIG:
                                type = EntryData.DataType.ConfigurationCardLink;
								break;
							case enumFILETYPE.FT_FILETYPE_ACT_RES:
								break;
						}
						if (type != EntryData.DataType.Unknown)
						{
							// Each accepted file gets a GUID in both the keyplan's SubList and
							// _DataTable, as a read-only entry carrying its PDFileInfo.
							entry.SubList.Add(guidFile);
							_DataTable.Add(guidFile, new EntryData(fileInfo.LogicalName, FolderAttributes.SFGAO_READONLY, null, type, fileInfo));
						}                        
					}
					// The stamp advances only after a successful listing, so after an aborted
					// refresh an older stamp still triggers a reload on the next call.
					entry.Timestamp = _CfTimestamp;
				}
			}
			DisconnectFromPd();
			return true;
		}

		public bool UpdateKeyplanFiles(EntryData entry)
		{
			// A non-forced refresh reloads only when the list is missing or out of date.
			return UpdateKeyplanFiles(entry, false);
		}

		void jobDirUpload_MasterRequired(MediaInsertEventArgs args, object sender)
		{
			throw new Exception("The method or operation is not implemented.");
		}
                
		/// <summary>
		/// Returns true at once when already connected, leaving _CfTimestamp as it was. Otherwise
		/// it connects with _Config, polls every 100 ms for up to 4 seconds, and then reads the Cf
		/// timestamp with a JobFileGetCfTimestamp job; a failure status in that reply leaves 0
		/// there.
		/// </summary>
		bool ConnectToPd()
		{
			if (_SmartCom.ConnectionState == ConnectionEventTypes.Connected)
			{
				return true;
			}

            _SmartCom.Connect(_Config);
            
            DateTime stop = DateTime.Now + new TimeSpan(0, 0, 4);
            while (DateTime.Now < stop && _SmartCom.ConnectionState!=ConnectionEventTypes.Connected)
            {
                Thread.Sleep(100);
            }
            // The timeout test looks at the clock, not at the connection state: once the 4-second
            // deadline has passed, the attempt counts as failed and the connection is closed.
            if (DateTime.Now > stop)
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Timeout while connecting");
                }
                DisconnectFromPd();
                return false;
            }
            JobFileGetCfTimestamp jobCfTimestamp = new JobFileGetCfTimestamp();
			_SmartCom.AddJob(jobCfTimestamp);
			_SmartCom.ExecuteJobs();
			while (jobCfTimestamp.State == JobState.JobInWork)
			{
				Thread.Sleep(250);
			}
			_CfTimestamp = jobCfTimestamp.Timestamp;
            if (Logger.IsOn)
            {
                Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Timestamp: " + _CfTimestamp.ToString());
            }
            _Log.Write("Timestamp read: " + _CfTimestamp.ToString());
			return true;
		}

		/// <summary>
		/// Requests a disconnect and spins without sleeping for up to 4 seconds, waiting for the
		/// Disconnected state; if that state is not reached, the failure is only logged.
		/// </summary>
		void DisconnectFromPd()
		{
			_SmartCom.Disconnect();
            DateTime stop = DateTime.Now + new TimeSpan(0, 0, 4);
            while (DateTime.Now < stop && _SmartCom.ConnectionState != ConnectionEventTypes.Disconnected)
            {
            }
            if (_SmartCom.ConnectionState != ConnectionEventTypes.Disconnected)
            {
                _Log.WriteError("Disconnecting failed");
            }            
        }

		/// <summary>
		/// Returns the entry for key, or null when the key is unknown; the lookups before it only
		/// feed the optional log.
		/// </summary>
		public EntryData GetDataFromKey(Guid key)
		{
            if (_DataTable.ContainsKey(key))
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "GetDataFromKey: " + _DataTable[key].Name);
                }
            }
            else
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "GetDataFromKey");
                }
            }
            EntryData data = null;
            if (_DataTable.TryGetValue(key, out data))
            { 
                return data;
            }
            return null;
		}

		/// <summary>
		/// Writes the entry's DataType as an integer into iconIndex, or 0 for an unknown key; the
		/// return value is 0 in both cases. GetIcon casts the index back to DataType.
		/// </summary>
		public int GetIconIndex(Guid key, bool openIcon, out int iconIndex)
		{
            if (_DataTable.ContainsKey(key))
            {                
                iconIndex = (int)_DataTable[key].Type;
            }
            else
            { 
                iconIndex = 0;
            }
			return 0;
		}

		/// <summary>
		/// Loads the large and small icons for a DataType index from embedded resources under
		/// prefix. Types without their own case load only the large fallback icon, and a missing
		/// small icon is replaced by the large one. Returns 0 when the large icon was found;
		/// otherwise both outputs are null and -1 is returned.
		/// </summary>
		public int GetIcon(int iconIndex, out Icon largeIcon, out Icon smallIcon)
		{
			string prefix = "Symelor.Garlenor.SmartCom.NamespaceExtension.Icons.";
			Assembly myAsmbly = GetType().Assembly;
			Stream streamIconLarge = null;
			Stream streamIconSmall = null;
			switch ((EntryData.DataType)iconIndex)
			{                
				case EntryData.DataType.FirstType:
					streamIconLarge = myAsmbly.GetManifestResourceStream(prefix + "Keyplan.ico");
					streamIconSmall = myAsmbly.GetManifestResourceStream(prefix + "KeyplanSmall.ico");
					break;
				case EntryData.DataType.ConfigurationElolegic:
					streamIconLarge = myAsmbly.GetManifestResourceStream(prefix + "ConfigurationElolegic.ico");
					streamIconSmall = myAsmbly.GetManifestResourceStream(prefix + "ConfigurationElolegicSmall.ico");
					break;
				case EntryData.DataType.ConfigurationElostar:
					streamIconLarge = myAsmbly.GetManifestResourceStream(prefix + "ConfigurationElostar.ico");
					streamIconSmall = myAsmbly.GetManifestResourceStream(prefix + "ConfigurationElostarSmall.ico");
					break;
				case EntryData.DataType.TracebackElolegic:
					streamIconLarge = myAsmbly.GetManifestResourceStream(prefix + "TracebackElolegic.ico");
					streamIconSmall = myAsmbly.GetManifestResourceStream(prefix + "TracebackElolegicSmall.ico");
					break;
				case EntryData.DataType.TracebackElostar:
					streamIconLarge = myAsmbly.GetManifestResourceStream(prefix + "TracebackElostar.ico");
					streamIconSmall = myAsmbly.GetManifestResourceStream(prefix + "TracebackElostarSmall.ico");
					break;
                case EntryData.DataType.ConfigurationCardLink:
                    streamIconLarge = myAsmbly.GetManifestResourceStream(prefix + "ConfigurationCardLink.ico");
                    streamIconSmall = myAsmbly.GetManifestResourceStream(prefix + "ConfigurationCardLinkSmall.ico");
                    break;
				default:
					streamIconLarge = myAsmbly.GetManifestResourceStream(prefix + "Unkmown.ico");
					break;
			}
			Icon tmpLargeIcon = null;
			Icon tmpSmallIcon = null;
			if (streamIconLarge != null)
			{
				tmpLargeIcon = new Icon(streamIconLarge);
				largeIcon = tmpLargeIcon;
			}
			else
			{
				largeIcon = null;
			}
			if (streamIconSmall != null)
			{
				tmpSmallIcon = new Icon(streamIconSmall);
				smallIcon = tmpSmallIcon;
			}
			else
			{
				smallIcon = tmpLargeIcon;
			}
			if (streamIconLarge != null)
			{
				return 0;
			}
			largeIcon = null;
			smallIcon = null;
			return -1;            
		}    



        /// <summary>
        /// Uploads one file from the device and returns its bytes, or null when no connection could
        /// be made or the job is still in work after 15 seconds of spinning. Only that timeout
        /// counts as failure here; otherwise BinaryFileData is returned as the job left it.
        /// </summary>
        public byte[] UploadFile(PDFileInfo info, bool lastFile)
        {
            if (!ConnectToPd())
            {
                return null;
            }
            JobFileUpload jobFileUpload = new JobFileUpload();
            jobFileUpload.Keyplan = info.Keyplan;
            jobFileUpload.LogicalName = new ActuatorName(info.LogicalName);
            jobFileUpload.Type = info.Type;
            _SmartCom.AddJob(jobFileUpload);
            _SmartCom.ExecuteJobs();
            DateTime stop = DateTime.Now + new TimeSpan(0, 0, 0, 15, 0);
            do
            { }
            while (DateTime.Now < stop && jobFileUpload.State == JobState.JobInWork);
            if (jobFileUpload.State == JobState.JobInWork)
            {
                jobFileUpload.Cancel();
                DisconnectFromPd();
                _Log.WriteError("Error while uploading File, Timeout");
                return null;
            }
            // With lastFile false the connection stays open, so the next call's ConnectToPd
            // returns at once and keeps the timestamp already read.
            if (lastFile)
            {
                DisconnectFromPd();
            }
            return jobFileUpload.BinaryFileData;
        }

        public enum DownloadStatus
        {
            Ok,
            NewKeyPlanFound,
            FileTypeNotSupported,
            FileSystemError,
            NoPdFound
        }

        /// <summary>
        /// Sends a local file to the device. The file type read from filename selects the loader;
        /// an unsupported type returns FileTypeNotSupported, and any exception while reading or
        /// loading returns FileSystemError, both before any connection is made. A file whose
        /// keyplan is not in _KeyplanNameDictionary, for example because UpdateKeyplans has not
        /// run, yields NewKeyPlanFound after a successful transfer.
        /// </summary>
        public DownloadStatus DownloadFile(string filename, bool lastFile)
        {
            FileBase file;
            bool isNewKeyplan = false;
            try
            {
                switch (FileBase.GetFileInfo(filename).FileType)
                {
                    case enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG:
                        file = new FileActuatorElolegicConfig();
                        file.Load(filename);
                        break;
                    case enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG:
                        file = new FileActuatorElostarConfig();
                        file.Load(filename);
                        break;
                    case enumFILETYPE.FT_FILETYPE_ACT_EXOS_VN_CONFIG:
                        file = new FileActuatorExosVNetConfig();
                        file.Load(filename);
                       break;
                    default:
                        _Log.WriteError("Filetype of " + filename + " not supported yet!!! Type: "+FileBase.GetFileInfo(filename).FileType.ToString());
                        return DownloadStatus.FileTypeNotSupported;
                }
                if (!_KeyplanNameDictionary.ContainsKey(file.Keyplan))
                {
                    isNewKeyplan = true;
                }
            }
            catch (Exception e)
            {
                _Log.WriteException(e);
                return DownloadStatus.FileSystemError;
            }
            if (!ConnectToPd())
            {
                return DownloadStatus.NoPdFound;
            }
            JobFileDownload jobFileUpload = new JobFileDownload();
            jobFileUpload.File = file;
            jobFileUpload.Keyplan = file.Keyplan;
            _SmartCom.AddJob(jobFileUpload);
            _SmartCom.ExecuteJobs();
            DateTime stop = DateTime.Now + new TimeSpan(0, 0, 0, 15, 0);
            do
            { }
            while (DateTime.Now < stop && jobFileUpload.State == JobState.JobInWork);
            // A timeout or any abort reason is reported as NoPdFound after cancelling the job and
            // disconnecting.
            if (jobFileUpload.State == JobState.JobInWork || jobFileUpload.AbortReason != Job.JobAbortReason.NoAbort)
            {
                jobFileUpload.Cancel();
                DisconnectFromPd();
                _Log.WriteError("Error while uploading File, Timeout");
                return DownloadStatus.NoPdFound;
            }
            if (lastFile)
            {
                DisconnectFromPd();
            }
            if (isNewKeyplan)
            {
                return DownloadStatus.NewKeyPlanFound;
            }
            return DownloadStatus.Ok;
        }

        /// <summary>
        /// Deletes the given files in one job and disconnects afterwards in every case. The
        /// deadline is 2 seconds per file, so 3 files give 6 seconds; an empty list gives no wait,
        /// so the job must already have left JobInWork.
        /// </summary>
        public bool DeleteFile(List<PDFileInfo> infos)
        {
            if (!ConnectToPd())
            {
                return false;
            }
            JobFileDelete jobFileDelete = new JobFileDelete();
            jobFileDelete.Files = new PdFileInfoCollection(infos);
            _SmartCom.AddJob(jobFileDelete);
            _SmartCom.ExecuteJobs();
            DateTime stop = DateTime.Now + new TimeSpan(0, 0, 0, infos.Count*2, 0);
            do
            { }
            while (DateTime.Now < stop && jobFileDelete.State == JobState.JobInWork);
            if (jobFileDelete.State == JobState.JobInWork || jobFileDelete.AbortReason != Job.JobAbortReason.NoAbort)
            {
                jobFileDelete.Cancel();
                DisconnectFromPd();
                _Log.WriteError("Error while deleting Files, Timeout");
                return false;
            }
            DisconnectFromPd();
            return true;
        }

        /// <summary>
        /// Wraps a single path in a one-element array; a null path passes a null array, and the
        /// mail then goes out without attachments.
        /// </summary>
        public bool SendFileToMailRecipient(string file, string mailAddress, string subject, string message)
        {
            string[] files = null;
            if (file != null)
            {
                files = new string[1];
                files[0] = file;
            }
            return SendFilesToMailRecipient(files, mailAddress, subject, message);
        }

        /// <summary>
        /// Logs on through Mapi with IntPtr.Zero, attaches every non-null path, adds mailAddress as
        /// recipient when given, and sends with a null subject or message replaced by empty
        /// strings. Returns false when logon or send fails, logging the Mapi error when logging is
        /// on.
        /// </summary>
        public bool SendFilesToMailRecipient(string[] files, string mailAddress, string subject, string message)
        {
            Mapi mapi = new Mapi();

            if (!mapi.Logon(IntPtr.Zero))
            {
                if (Logger.IsOn)
                {
                    Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Login error: " + mapi.Error());
                }
                return false;
            }
            if (files != null)
            {
                foreach (string file in files)
                {
                    if (file != null)
                    {
                        mapi.Attach(file);
                    }
                }
            }
            if (mailAddress != null)
            {
                mapi.AddRecip(mailAddress, null, false);
            }
            string strSubject = "";
            string strMessage = "";
            if (subject != null)
            {
                strSubject = subject;
            }
            if (message != null)
            {
                strMessage = message;
            }
            if (mapi.Send(strSubject, strMessage))
            {
                return true;
            }
            if (Logger.IsOn)
            {
                Logger.Log(MethodInfo.GetCurrentMethod(), LogLevel.Info, "Send error: " + mapi.Error());
            }
            return false;
        }
    }        
}

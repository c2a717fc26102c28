/*
 * Runs keyplan and file jobs either on a local medium or on the remote device. JobFile holds the
 * shared state: _LocalPath, _Keyplan and a cached keyplan directory. It also has helpers for the
 * keyplan database, the file databases and their directories. Each of the four subclasses builds
 * the same way: base.Build may take the local path from a ConfigCF configuration, and then the job
 * either works on disk through HandleLocal or queues signals in _SignalListOut. In the remote
 * case, HandleReceivedSignal checks each reply's status, queues any follow-up signal and marks the
 * current signal executed.
 */
using System;
using System.IO;
using System.Text;
using Symelor.Garlenor.SmartCom;
using Symelor.Garlenor.SmartCom.Communication;
using static Symelor.Garlenor.SmartCom.Communication.Signal;
using Symelor.Garlenor.SmartCom.Control;
using Symelor.Garlenor.Kabafile;
using Symelor.Garlenor.Kabafile.Domain;
using static Symelor.Garlenor.Kabafile.Domain.Definitions;
using Symelor.Garlenor.SmartCom.Data;

namespace Symelor.Garlenor.SmartCom.Jobs
{
    /// <summary>
    /// Abstract base for file jobs; the subclasses choose between local and remote execution from
    /// whether _LocalPath is null after Build.
    /// </summary>
    [Serializable]
    public abstract class JobFile : Job
    {
        #region CONSTANTS

        protected const string FileExtensionDataBase = ".KDB";

        protected const string FileExtensionIniFile = ".INI";

        protected const string DirectoryImport = "IMPORT";

        public const string DirectoryDefault = "KEYPLAN";

        /// <summary>
        /// Path relative to the local root; AddImportFileEntry combines it with _LocalPath.
        /// </summary>
        protected const string FileImport = @"IMPORT\$IMPORT.CSV";

        /// <summary>
        /// Starts with a backslash, so Path.Combine treats it as rooted and returns it unchanged in
        /// CreateKeyplan.
        /// </summary>
        protected const string FileInfo = @"\$KEYPLAN.INI";

        /// <summary>
        /// Keyplan database file at the local root; CheckForKefMedia and the fallback in
        /// CreateKeyplan test for it.
        /// </summary>
        private const string FileKeyplanDB = @"$KPLAN.KDB";

        #endregion

        #region MEMBERS

        /// <summary>
        /// Name of the keyplan the job acts on; the constructor sets it to an empty string.
        /// </summary>
        protected string _Keyplan;

        /// <summary>
        /// Root of the local medium; null means the job talks to the remote device through signals.
        /// </summary>
        protected string _LocalPath;

        /// <summary>
        /// Cached keyplan directory with a trailing backslash, filled by KeyplanExits or
        /// GetKeyplanPath; once set, GetKeyplanPath returns it without reading the database again.
        /// </summary>
        string _KeyplanPath;

        /// <summary>
        /// Result of the last CheckPath; false until a check passes.
        /// </summary>
        protected bool _LocalExecution;

        #endregion

        #region PROPERTIES

        public virtual string Keyplan
        {
            set { _Keyplan = value; }
            get { return _Keyplan; }
        }

        /// <summary>
        /// Stores only the root of the given path, for example "E:\KEYPLAN\X" becomes "E:\", and
        /// falls back to null when CheckPath rejects it or GetPathRoot throws.
        /// </summary>
        public string LocalPath
        {
            set
            {
                try
                {
                    _LocalPath = System.IO.Path.GetPathRoot(value);
                    if (!CheckPath())
                    {
                        _LocalPath = null;
                    }

                }
                catch
                {
                    _LocalPath = null;
                }
            }
            get
            {
                return _LocalPath;
            }
        }

        #endregion

        #region CTOR

        public JobFile()
            : base()
        {
            _Keyplan = "";
            _LocalPath = null;
            _LocalExecution = false;
            // Inherited flag; the file jobs allow local execution.
            _LocalExecutionAllowed = true;
            _KeyplanPath = null;
        }

        #endregion

        #region JOB OVERRIDE
        public override void Cancel(TimeSpan timeout)
        {
            base.Cancel(timeout);
        }
        #endregion

        #region HELPERS

        /// <summary>
        /// Validates the local root before any disk work and aborts with LocalPathNotFound if the
        /// check fails; subclasses call this first and continue only on true.
        /// </summary>
        protected virtual bool HandleLocal()
        {
            if (!CheckPath())
            {
                Abort(JobAbortReason.LocalPathNotFound);
                return false;
            }

            if (_Log != null)
            {
                _Log.WriteTitle(2, "New job execution starts", ToString(), "ID = 0x"
                            + ID.ToString("X"));
                // The start time is recorded only when a log exists, so PrintStatistics measures
                // from here only in that case.
                _StartTime = DateTime.Now;
            }

            return true;
        }

        /// <summary>
        /// Reports the time since HandleLocal recorded _StartTime; it writes to _Log without a null
        /// check.
        /// </summary>
        protected void PrintStatistics()
        {
            TimeSpan duration = DateTime.Now - _StartTime;
            _Log.Write("Finished, time elapsed: [s] " + duration.TotalSeconds.ToString());
        }

        /// <summary>
        /// Runs after the base build, so a ConfigCF configuration overrides any value set through
        /// LocalPath; the assignment bypasses the setter, and the path is validated later in
        /// HandleLocal.
        /// </summary>
        internal override void Build(int instance)
        {
            base.Build(instance);

            // Exact type comparison, so a subclass of ConfigCF does not supply a local path here.
            if (ComControl.GetInstance(_ComControlInstance).CurrentConfiguration.GetType() == typeof(ConfigCF))
            {
                Symelor.Garlenor.SmartCom.Data.ConfigCF configCF = ComControl.GetInstance(_ComControlInstance).CurrentConfiguration as ConfigCF;
                _LocalPath = configCF.LocalPath;
            }
        }

        protected bool CheckPath()
        {
            // Cleared first so that every failing branch below leaves _LocalExecution false.
            _LocalExecution = false;

            if (_LocalPath == null)
            {
                return false;
            }

            // Rejects any path whose first letter is a, b or c in either case, for example "C:\"
            // or "b:\".
            if (_LocalPath.ToLower().StartsWith("a") ||
                _LocalPath.ToLower().StartsWith("b") ||
                _LocalPath.ToLower().StartsWith("c"))
            {
                return false;
            }

            if (_LocalPath.IndexOfAny(System.IO.Path.GetInvalidPathChars()) > 0)
            {
                return false;
            }

            // An exception while probing the directory is treated as a missing directory.
            try
            {
                if (!Directory.Exists(_LocalPath))
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            _LocalExecution = true;

            return true;
        }

        protected string GetKeyplanPath()
        {
            return GetKeyplanPath(_Keyplan);
        }

        /// <summary>
        /// Looks up _Keyplan in the keyplan database at _LocalPath, for example directory "KP1A2B"
        /// under "E:\" gives "E:\KP1A2B\"; an unknown keyplan returns "" and is not cached, so a
        /// later call looks again.
        /// </summary>
        protected string GetKeyplanPath(string keyplan)
        {
            if (_KeyplanPath == null)
            {
                PdKeyplanDb keyplanDb = new PdKeyplanDb(_LocalPath);
                PDKeyplanInfo keyplanInfo = keyplanDb.GetKeyplanInfo(_Keyplan);
                if (keyplanInfo == null)
                {
                    return "";
                }

                string path = System.IO.Path.Combine(_LocalPath, keyplanInfo.Directory);
                path += "\\";
                _KeyplanPath = path;
                return path;
            }
            else
            {
                return _KeyplanPath;
            }
        }

        /// <summary>
        /// Opens the file database of the current keyplan for the given type and returns the stored
        /// FAT name for the logical name, or "" when there is no entry.
        /// </summary>
        protected string GetFATNameFromLogicalName(enumFILETYPE fileType, string logicalName)
        {
            PdFileDb fileDb = new PdFileDb(_LocalPath, _Keyplan, fileType);
            PdFileDbEntry entry = fileDb.SearchFile(new ActuatorName(logicalName));
            if (entry != null)
            {
                return entry.FatName;
            }
            return "";
        }

        /// <summary>
        /// Besides answering whether the keyplan is registered, it refreshes the _KeyplanPath cache
        /// on success; DeleteKeyplan relies on this before calling GetKeyplanPath.
        /// </summary>
        protected bool KeyplanExits()
        {

            PdKeyplanDb dbase = new PdKeyplanDb(_LocalPath);
            PDKeyplanInfo keyplanInfo = dbase.GetKeyplanInfo(_Keyplan);
            if (keyplanInfo != null)
            {
                string path = System.IO.Path.Combine(_LocalPath, keyplanInfo.Directory);
                path += "\\";
                _KeyplanPath = path;
                return true;
            }
            return false;

        }

        /// <summary>
        /// True only when the IMPORT and KEYPLAN directories and the $KPLAN.KDB file all exist
        /// under the local root.
        /// </summary>
        protected bool CheckForKefMedia()
        {
            string pathImportDir = System.IO.Path.Combine(_LocalPath, DirectoryImport);
            string pathDefaultDir = System.IO.Path.Combine(_LocalPath, DirectoryDefault);
            string pathKeyplanDir = System.IO.Path.Combine(_LocalPath, FileKeyplanDB);

            if (!Directory.Exists(pathImportDir) || !Directory.Exists(pathDefaultDir) || !File.Exists(pathKeyplanDir))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Creates the keyplan directory, registers it in the keyplan database, creates empty
        /// config and traceback file databases and writes the info file; any exception is logged
        /// and aborts the job.
        /// </summary>
        protected void CreateKeyplan(string designation)
        {
            try
            {
                // Example: " my plan;x " becomes "MY PLAN;X", then "MY_PLAN_X" after the
                // replacements, then "MY_PLAN_" after cutting to 8 characters.
                string keyplanName = _Keyplan.ToUpper().Trim();

                //Lerzeichen und Semikolon durch Unterstriche ersetzen
                keyplanName = keyplanName.Replace(' ', '_');
                keyplanName = keyplanName.Replace(';', '_');

                //Verzeichnisnamen auf 8 Zeichen begrenzen
                if (keyplanName.Length > 8)
                {
                    keyplanName = keyplanName.Substring(0, 8).Trim();
                }

                //Bei vorhandenem Verzeichnis einen Namen generieren
                while (Directory.Exists(System.IO.Path.Combine(_LocalPath, keyplanName)))
                {
                    // The generated name is "KP" plus at most six hex digits, for example 0xA1B2
                    // gives "KPA1B2", so it stays within the 8-character limit; the loop repeats
                    // until the directory does not exist.
                    Random rand = new Random((int)DateTime.Now.Ticks);
                    keyplanName = "KP" + rand.Next(0, 0xffffff).ToString("X");
                }

                //Verzeichnis erstellen
                Directory.CreateDirectory(System.IO.Path.Combine(_LocalPath, keyplanName));


                //Keyplan in Datenbank und spez. Verzeichnis eintragen
                try
                {
                    // If opening, adding or saving fails, the catch below rethrows when the
                    // database file exists; only a missing file leads to creating a new database.
                    PdKeyplanDb keyplanDB = new PdKeyplanDb(_LocalPath);
                    keyplanDB.AddKeyplan(new PDKeyplanInfo(_Keyplan, designation, keyplanName));
                    keyplanDB.Save();
                }
                catch
                {
                    if (File.Exists(System.IO.Path.Combine(_LocalPath, FileKeyplanDB)))
                    {
                        throw;
                    }
                    // Fallback path: a fresh keyplan database is created at the local root and the
                    // keyplan entry is added to it.
                    PdKeyplanDb keyplanDB = PdKeyplanDb.CreateNewDb(_LocalPath);
                    keyplanDB.AddKeyplan(new PDKeyplanInfo(_Keyplan, designation, keyplanName));
                    keyplanDB.Save();
                }

                //Leere Dateidatenbänke anlegen
                PdFileDb.CreateNewDb(System.IO.Path.Combine(_LocalPath, keyplanName), enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG);
                PdFileDb.CreateNewDb(System.IO.Path.Combine(_LocalPath, keyplanName), enumFILETYPE.FT_FILETYPE_ACT_ELO_TRACEBACK);

                //INI-Datei im Keyplan erstellen
                string pathKeyplanInfoFile = System.IO.Path.Combine(_LocalPath, keyplanName);
                // With keyplan directory "E:\ABC" this yields "E:\ABC" + "\" + "\$KEYPLAN.INI",
                // because Combine returns the rooted FileInfo unchanged.
                pathKeyplanInfoFile = pathKeyplanInfoFile + "\\" + System.IO.Path.Combine(pathKeyplanInfoFile, FileInfo);
                // Append mode creates the file if needed; the line has the form
                // "KI;<keyplan>;<designation>;".
                System.IO.StreamWriter writerInfoFile = new System.IO.StreamWriter(pathKeyplanInfoFile,
                    true, System.Text.Encoding.ASCII);
                writerInfoFile.WriteLine("KI;" + _Keyplan + ";" + designation + ";");
                writerInfoFile.Close();
            }
            catch (Exception exc)
            {
                SystemDebugLog.WriteLine("Error while creating Keyplan: " + exc.Message);

                _Log.WriteError("Error while creating Keyplan: " + exc.Message);
                Abort(JobAbortReason.LocalPathNotFound);
            }
        }

        /// <summary>
        /// Loescht den aktuellen Keyplan
        /// </summary>
        protected void DeleteKeyplan()
        {
            try
            {
                // The comparison is exact and case-sensitive, so only the names "KEYPLAN" and
                // "IMPORT" are refused.
                if (_Keyplan == DirectoryDefault ||
                    _Keyplan == DirectoryImport)
                {
                    _Log.Write("Default directories can not be deleted");
                    Abort(JobAbortReason.RemoteAccessDenied);
                    return;
                }

                // KeyplanExits also sets the cached path, so both GetKeyplanPath calls below
                // return this keyplan's directory.
                if (KeyplanExits())
                {
                    // Resets attributes such as read-only on the top-level files so that the
                    // recursive delete does not fail on them; files in subdirectories are not
                    // reset.
                    foreach (string file in Directory.GetFiles(GetKeyplanPath()))
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                    }

                    System.IO.Directory.Delete(GetKeyplanPath(), true);

                    // The database entry is removed only after the directory is gone; only the
                    // keyplan name is filled in the info used for removal.
                    PdKeyplanDb dbase = new PdKeyplanDb(_LocalPath);
                    dbase.RemoveKeyplan(new PDKeyplanInfo(_Keyplan, "", ""));
                    dbase.Save();
                }
            }
            catch
            {
                Abort(JobAbortReason.LocalPathNotFound);
            }
        }

        /// <summary>
        /// Erstellt einen unique Filenamen
        /// </summary>
        /// <returns>Succesful filename</returns>
        protected string CreateUniqueFileName(enumFILETYPE fileType)
        {
            //Keyplan besorgen
            string path = GetKeyplanPath();
            string suffix;

            Random randGen = new Random((int)DateTime.Now.Ticks);
            suffix = ".NIX";
            // Config and partial types get ".ACT"; every other type gets ".NIX".
            if (fileType == enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG ||
                fileType == enumFILETYPE.FT_FILETYPE_ACT_ELO_PARTIAL)
            {
                suffix = ".ACT";
            }

            // 0x10000000 plus a value below 0xFFFFFFF always gives eight hex digits starting with
            // 1, for example Next returning 0x2345 gives "10002345.ACT".
            uint fatFilename = (uint)(0x10000000 + randGen.Next(0, 0xfffffff));
            string filename = fatFilename.ToString("X") + suffix;

            // Draws again until no file of that name exists in the keyplan directory; the returned
            // value is the full path.
            while (System.IO.File.Exists(path + filename))
            {
                fatFilename = (uint)(0x10000000 + randGen.Next(0, 0xfffffff));
                filename = fatFilename.ToString("X") + suffix;
            }
            return path + filename;
        }

        /// <summary>
        /// Appends one line to IMPORT\$IMPORT.CSV under the local root and adds a trailing
        /// semicolon when missing, for example "A;B" is written as "A;B;".
        /// </summary>
        protected void AddImportFileEntry(string entry)
        {
            System.IO.StreamWriter writer = new System.IO.StreamWriter(System.IO.Path.Combine(_LocalPath, FileImport),
                true, System.Text.Encoding.ASCII);
            if (!entry.EndsWith(";"))
            {
                entry += ";";
            }
            writer.WriteLine(entry);
            writer.Close();
        }

        /// <summary>
        /// Removes only trailing NUL characters and spaces, for example "ABC\0\0 " becomes "ABC";
        /// leading characters are kept.
        /// </summary>
        protected static string TrimString(string val)
        {
            char[] trimChars = { '\0', ' ' };

            return val.TrimEnd(trimChars);
        }

        /// <summary>
        /// Summary types map to the config type of the same family, whose database holds their
        /// entries; every other type is returned unchanged.
        /// </summary>
        protected enumFILETYPE GetDbFileType(enumFILETYPE fileType)
        {
            enumFILETYPE dbFileType = fileType;
            switch (fileType)
            {
                case enumFILETYPE.FT_FILETYPE_ACT_ELO_SUMMARY:
                    dbFileType = enumFILETYPE.FT_FILETYPE_ACT_ELO_CONFIG;
                    break;

                case enumFILETYPE.FT_FILETYPE_ACT_EST_SUMMARY:

                    dbFileType = enumFILETYPE.FT_FILETYPE_ACT_EST_CONFIG;
                    break;
            }
            return dbFileType;
        }

        #endregion
    }


    /// <summary>
    /// Creates a keyplan, either on the local medium or by sending a create signal to the remote
    /// device.
    /// </summary>
    [Serializable]
    public class JobFileCreateKeyplan : JobFile
    {
        #region MEMBERS

        /// <summary>
        /// Created in the constructor; it is filled and queued in Build only for remote execution.
        /// </summary>
        SignalKeyplanCreate _SigKeyplanCreate;

        #endregion

        #region CTOR

        public JobFileCreateKeyplan()
            : base()
        {
            _SigKeyplanCreate = new SignalKeyplanCreate();
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The setter discards its value and the getter returns the keyplan name, so the
        /// designation always equals the keyplan name.
        /// </summary>
        public string Designation
        {
            set { }
            get { return _Keyplan; }
        }

        #endregion

        #region JOB OVERRIDES

        public override string ToString()
        {
            return "JobFileCreateKeyplan";
        }


        #endregion

        #region METHODEN

        /// <summary>
        /// Locally the job completes during Build; remotely it queues the single create signal and
        /// expects one step.
        /// </summary>
        internal override void Build(int instance)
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
            }
            else
            {
                _SigKeyplanCreate.Keyplan = _Keyplan;
                _SigKeyplanCreate.Designation = _Keyplan;
                _SignalListOut.Add(_SigKeyplanCreate);
                _Steps = 1;
            }
        }

        /// <summary>
        /// A keyplan that already exists counts as success; CreateKeyplan aborts the job itself on
        /// failure.
        /// </summary>
        protected override bool HandleLocal()
        {
            if (base.HandleLocal())
            {
                if (!KeyplanExits())
                {
                    CreateKeyplan(_Keyplan);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Veraarbeitet die empfangenen Signale
        /// </summary>
        /// <param name="command">Kommando code</param>
        /// <param name="frame">Data frame (inc. header)</param>
        /// <returns>success flag</returns>
        internal override bool HandleReceivedSignal(CommandCode command, byte[] frame)
        {
            if (command != CommandCode.CommandKeyplanCreate)
            {
                _Log.WriteError("Unhandled signal: " + command.ToString());
                return false;
            }

            SignalKeyplanCreate signal = new SignalKeyplanCreate();
            signal.HandleReturn(frame);

            if (signal.Status != CommandState.StatusOK)
            {
                switch (signal.Status)
                {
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

            _ActualSignal.State = SignalState.Executed;
            base.HandleReceivedSignal(command, frame);
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Job managing the removing of files
    /// 
    /// je erhaltene Antwort wird der Schritt inkrementiert
    /// </summary>
    public class JobFileDelete : JobFile
    {
        #region CONSTANTS

        protected const int _DefaultCancelTime = 10;

        #endregion

        #region MEMBERS

        /// <summary>
        /// Input list; Build aborts with ParameterError when it is null or empty.
        /// </summary>
        PdFileInfoCollection _FilesToDelete;
        /// <summary>
        /// Files whose remote delete was confirmed, in reply order; Build creates a new collection
        /// each time.
        /// </summary>
        PdFileInfoCollection _FilesDeleted;
        /// <summary>
        /// Database entries already removed in local mode, whose physical files the delete thread
        /// removes.
        /// </summary>
        PdDbEntryCollection _DeleteList;
        System.Threading.Thread _DeleteThread;
        /// <summary>
        /// Index of the file whose remote reply is expected next.
        /// </summary>
        int _FileIndex;

        #endregion

        #region PROPERTIES

        public PdFileInfoCollection Files
        {
            set
            {
                _FilesToDelete = value;
            }
            get
            {
                return _FilesToDelete;
            }
        }

        public PdFileInfoCollection DeletedFiles
        {
            get
            {
                return _FilesDeleted;
            }
        }

        #endregion

        #region CTOR
        /// <summary>
        /// De-/serialisier ctor
        /// </summary>
        public JobFileDelete()
            : base()
        {
            _FilesToDelete = null;
            _FilesDeleted = null;
        }

        public JobFileDelete(PdFileInfoCollection files)
            : base()
        {
            _FilesToDelete = files;
            _FilesDeleted = null;
        }

        #endregion

        #region JOB OVERRIDE

        /// <summary>
        /// Converts the timeout to seconds from its minute and second parts, for example 1 min 30 s
        /// gives 90, and arms the cancel timer instead of calling base.Cancel.
        /// </summary>
        public override void Cancel(TimeSpan timeout)
        {
            int _Timeout = timeout.Seconds + timeout.Minutes * 60;

            SetCancelTimer(true, _Timeout);
        }
        #endregion

        #region METHODEN
        internal override void Build(int instance)
        {

            base.Build(instance);

            _FilesDeleted = new PdFileInfoCollection();

            //Fileliste muss vorhanden sein
            if (_FilesToDelete == null)
            {
                Abort(JobAbortReason.ParameterError);
                return;
            }
            else if (_FilesToDelete.Count == 0)
            {
                Abort(JobAbortReason.ParameterError);
                return;
            }


            //Dateien auf Platte löchen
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
            }
            else
            {
                // One step per file; only the first delete signal is queued here, and each OK
                // reply queues the next one.
                _Steps = _FilesToDelete.Count;
                _FileIndex = 0;

                //Ein sendbares Signal besorgen
                Symelor.Garlenor.SmartCom.Communication.SignalFileDelete signal = new Symelor.Garlenor.SmartCom.Communication.SignalFileDelete();
                signal.FileName = _FilesToDelete[0].LogicalName;
                signal.Keyplan = _FilesToDelete[0].Keyplan;
                signal.FileType = Convert.ToByte(_FilesToDelete[0].Type);
                _SignalListOut.Add(signal);
            }
        }

        protected override bool HandleLocal()
        {
            if (base.HandleLocal())
            {
                // A missing keyplan or missing list still returns true, so Build marks the job
                // executed without deleting anything.
                if (KeyplanExits() && _FilesToDelete != null)
                {
                    _DeleteList = new PdDbEntryCollection();

                    //Dateien in der Datenbank suchen und vermerken
                    PDFileInfo.SortingCriteria = PDFileInfo.SortCriteria.Keyplan;
                    _FilesToDelete.Sort();

                    PdFileDb fileDB = null;
                    string lastKeyplan = "tschungs";
                    enumFILETYPE lastFileType = enumFILETYPE.FT_FILETYPE_UNKOWN;

                    //Liste abarbeiten, Dateidatenbanken speichern und öffnen.
                    foreach (PDFileInfo file in _FilesToDelete)
                    {
                        // When keyplan or type changes, the previous database is saved before the
                        // next is opened. For example (K1,cfg,a),(K1,cfg,b),(K2,cfg,c) saves
                        // K1/cfg when c arrives, and K2/cfg is saved after the loop.
                        if (lastKeyplan.CompareTo(file.Keyplan) != 0 ||
                            lastFileType.CompareTo(file.Type) != 0)
                        {
                            if (fileDB != null)
                            {
                                fileDB.Save();
                            }
                            fileDB = new PdFileDb(_LocalPath, file.Keyplan, file.Type);
                            lastKeyplan = file.Keyplan;
                            lastFileType = file.Type;
                        }

                        PdFileDbEntry entry = fileDB.SearchFile(new ActuatorName(file.LogicalName));
                        //Name in die Datenbank eintragen
                        if (entry != null)
                        {
                            fileDB.RemoveFile(new ActuatorName(file.LogicalName));
                            _DeleteList.Add(entry);
                        }
                    }

                    fileDB.Save();


                    // The database changes are already saved; the physical files are removed on a
                    // background thread at below-normal priority while Build returns.
                    _DeleteThread = new System.Threading.Thread(DeleteThread);
                    _DeleteThread.Name = "SmartCom Delete Thread";
                    _DeleteThread.Priority = System.Threading.ThreadPriority.BelowNormal;
                    _DeleteThread.Start();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loescht die Dateien vom lokalen Datentraeger
        /// </summary>
        private void DeleteThread()
        {
            // _KeepJobAlive is held while the thread runs and released after the last file.
            _KeepJobAlive = true;
            if (_DeleteList != null)
            {
                int files = _DeleteList.Count;
                int actFile = 0;
                foreach (PdFileDbEntry file in _DeleteList)
                {
                    // Every FAT name is resolved against GetKeyplanPath, the cached directory of
                    // the job's keyplan.
                    string filename = System.IO.Path.Combine(GetKeyplanPath(), file.FatName);
                    try
                    {
                        File.Delete(filename);
                    }
                    catch
                    {
                        _Log.WriteError("File not deleted: " + filename);
                    }
                    actFile++;
                    // Integer percentage after each file, for example 3 files report 33, 66 and
                    // 100; a failed delete is logged and still counts.
                    ShotProgressIndicationEvent((actFile * 100) / files);
                    // Yields the rest of the time slice to other threads between files.
                    System.Threading.Thread.Sleep(0);
                }
            }
            _KeepJobAlive = false;
        }

        private bool DeleteFile(string file)
        {
            try
            {
                File.Delete(file);
                _Log.Write("Deleted " + file);
                return true;
            }
            catch
            {
                _Log.WriteError("Can't delete " + GetKeyplanPath() + file);
                return false;
            }
        }

        /// <summary>
        /// Each OK reply records the file at _FileIndex and advances the index. An error status
        /// aborts and returns without marking the signal executed.
        /// </summary>
        internal override bool HandleReceivedSignal(CommandCode command, byte[] frame)
        {
            if (command == CommandCode.CommandFileDelete)
            {
                Symelor.Garlenor.SmartCom.Communication.SignalFileDelete signalDelete = new Symelor.Garlenor.SmartCom.Communication.SignalFileDelete();
                signalDelete.HandleReturn(frame);
                _SignalListIn.Add(signalDelete);

                if (signalDelete.Status != CommandState.StatusOK)
                {
                    switch (signalDelete.Status)
                    {
                        case CommandState.NoCfCard:
                            Abort(JobAbortReason.NoCfCardInserted);
                            break;

                        case CommandState.InvalidCfCard:
                            Abort(JobAbortReason.InvalidCfCardInserted);
                            break;

                        default:
                            Abort(JobAbortReason.RemoteDataNotFound);
                            break;
                    }
                    return true;
                }

                //Weitere Sätze abarbeiten, wenn nötig
                _FilesDeleted.Add(_FilesToDelete[_FileIndex]);
                _FileIndex++;

                //Wurde ein Abbruchwunsch festgehalten?
                if (CancelRequested)
                {
                    //die Antwort von Smartcom wird ignoriert
                    Cancel();
                    return true;
                }
                else
                {
                    //Solange noch Pakete vorhanden sind, werden diese nachgeliefert
                    if (_FileIndex < _FilesToDelete.Count)
                    {
                        Symelor.Garlenor.SmartCom.Communication.SignalFileDelete signalDelete2 = new Symelor.Garlenor.SmartCom.Communication.SignalFileDelete();
                        signalDelete2.FileName = _FilesToDelete[_FileIndex].LogicalName;
                        signalDelete2.Keyplan = _FilesToDelete[_FileIndex].Keyplan;
                        signalDelete2.FileType = Convert.ToByte(_FilesToDelete[_FileIndex].Type);
                        _SignalListOut.Add(signalDelete2);
                    }
                }
            }
            else
            {
                _Log.WriteError("Unhandled signal: " + command.ToString());
            }

            _ActualSignal.State = SignalState.Executed;
            base.HandleReceivedSignal(command, frame);
            return true;
        }

        public override string ToString()
        {
            return "JobFileDelete";
        }

        #endregion
    }

    [Serializable]
    public class JobFileDeleteKeyplan : JobFile
    {

        #region MEMBERS

        /// <summary>
        /// Holds the keyplan name itself; the Keyplan property reads it from here.
        /// </summary>
        SignalKeyplanRemove _SigKeyplanRemove;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The setter writes both the signal and _Keyplan, so the local helpers and the remote
        /// signal use the same name; the getter reads the signal.
        /// </summary>
        public override string Keyplan
        {
            set
            {
                _SigKeyplanRemove.Keyplan = value;
                _Keyplan = value;
            }
            get
            {
                return _SigKeyplanRemove.Keyplan;
            }
        }

        #endregion

        #region CTOR

        public JobFileDeleteKeyplan()
            : base()
        {
            _SigKeyplanRemove = new SignalKeyplanRemove();
        }

        #endregion

        #region OVERIDES
        public override string ToString()
        {
            return "JobFileDeleteKeyplan";
        }

        /// <summary>
        /// Locally the keyplan is removed during Build; remotely one remove signal is queued and
        /// one step is expected.
        /// </summary>
        internal override void Build(int instance)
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
            }
            else
            {
                _SignalListOut.Add(_SigKeyplanRemove);
                _Steps = 1;
            }
        }
        #endregion

        #region METHODEN

        /// <summary>
        /// A keyplan that is not registered counts as success; DeleteKeyplan aborts the job itself
        /// on failure.
        /// </summary>
        protected override bool HandleLocal()
        {
            if (base.HandleLocal())
            {
                if (KeyplanExits())
                {
                    DeleteKeyplan();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Veraarbeitet die empfangenen Signale
        /// </summary>
        /// <param name="command">Kommando code</param>
        /// <param name="frame">Data frame (inc. header)</param>
        /// <returns>success flag</returns>
        internal override bool HandleReceivedSignal(CommandCode command, byte[] frame)
        {
            if (command != CommandCode.CommandKeyplanRemove)
            {
                _Log.WriteError("Unhandled signal: " + command.ToString());
                return false;
            }

            SignalKeyplanRemove signal = new SignalKeyplanRemove();
            signal.HandleReturn(frame);

            if (signal.Status != CommandState.StatusOK)
            {
                switch (signal.Status)
                {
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
            _ActualSignal.State = SignalState.Executed;
            base.HandleReceivedSignal(command, frame);
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Job managing the download of files
    /// </summary>
    [Serializable]
    class JobFileDownload : JobFile
    {
        #region MEMBERS

        /// <summary>
        /// File to transfer; it supplies the logical name, type and binary data.
        /// </summary>
        FileBase _File;
        /// <summary>
        /// Snapshot of the file's binary data that the write fragments are cut from.
        /// </summary>
        byte[] _FileData;

        #endregion

        #region PROPERTIES

        public FileBase File
        {
            set
            {
                _File = value;
            }
            get
            {
                return _File;
            }
        }

        #endregion

        #region CTOR

        public JobFileDownload()
            : base()
        {
        }

        #endregion

        #region OVERRIDES

        public override string ToString()
        {
            return "JobFileDownload";
        }

        #endregion

        #region METHODEN

        internal override void Build(int instance)
        {
            base.Build(instance);

            //Datei lokal speichern
            if (_LocalPath != null)
            {
                if (HandleLocal())
                {
                    _JobState = JobState.Executed;
                    Abort(JobAbortReason.JobNotAborted);
                }
                else
                {
                    Abort(JobAbortReason.LocalPathNotFound);
                }
                return;
            }

            // Remote path: the file is opened on the device for create-write, and its reply
            // supplies the channel for the writes.
            SignalFileOpen signal = new SignalFileOpen();
            signal.FileName = _File.FullFileName.ToString();
            signal.FileType = (byte)_File.FileType;
            signal.Keyplan = _Keyplan;
            signal.Access = PDFileAccess.CreateWrite;

            _SignalListOut.Add(signal);

            //alle vorhandenen Daten liegen in der Datendatei
            _FileData = _File.BinaryData;

            // Integer division, for example 1000 bytes with a payload of 256 gives 2 + 3 = 5
            // steps.
            _Steps = 2 + _FileData.Length / ComDataLink.GetInstance(_ComControlInstance).MaxPayloadLength;
        }

        /// <summary>
        /// Creates the keyplan if needed and registers the file under a FAT name in the file
        /// database. The data is written to disk and the database is saved only when AddFile
        /// succeeds.
        /// </summary>
        protected override bool HandleLocal()
        {
            if (base.HandleLocal())
            {
                //Keyplan öffen
                if (!KeyplanExits())
                {
                    CreateKeyplan(_Keyplan);
                }

                PdFileDb fileDb = new PdFileDb(_LocalPath, _Keyplan, _File.FileType);
                // A fresh unique name is drawn first and is replaced below when the file is
                // already registered.
                string newFilename = CreateUniqueFileName(_File.FileType);

                //wurde das File schon mal auf den DEFAULT geladen??
                PdFileDbEntry entry;
                entry = fileDb.SearchFile(_File.FullFileName);
                // A file that is already registered keeps its old FAT name, so the existing file
                // on disk is overwritten and its entry is re-added.
                if (entry != null)
                {
                    fileDb.RemoveFile(_File.FullFileName);
                    newFilename = System.IO.Path.Combine(GetKeyplanPath(), entry.FatName);
                }

                //Name in die Datenbank eintragen
                if (fileDb.AddFile(new PdFileDbEntry(_File.FullFileName, newFilename)))
                {
                    //File speichern
                    _File.SaveAs(newFilename);

                    //Datenbank sichern
                    fileDb.Save();

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Veraarbeitet die empfangenen Signale
        /// </summary>
        /// <param name="command">Kommando code</param>
        /// <param name="frame">Data frame (inc. header)</param>
        /// <returns>success flag</returns>
        internal override bool HandleReceivedSignal(CommandCode command, byte[] frame)
        {

            switch (command)
            {
                case CommandCode.CommandFileOpen:
                    SignalFileOpen signalOpen = new SignalFileOpen();
                    signalOpen.HandleReturn(frame);
                    _SignalListIn.Add(signalOpen);

                    if (signalOpen.Status != CommandState.StatusOK)
                    {
                        switch (signalOpen.Status)
                        {
                            case CommandState.NoCfCard:
                                Abort(JobAbortReason.NoCfCardInserted);
                                break;

                            case CommandState.InvalidCfCard:
                                Abort(JobAbortReason.InvalidCfCardInserted);
                                break;

                            default:
                                Abort(JobAbortReason.RemoteDataNotFound);
                                break;
                        }
                        return true;
                    }


                    //Anfragen generieren und versenden, alles in einem Block versenden
                    //ungeschickt ist die Kapselung in einem Array im SingleComDataLink
                    //Bringt nur für die Stabilität bei der Abarbeitung etwas
                    SignalLinearWrite[] fragments = SignalLinearWrite.FragmentRequest(signalOpen.Channel, 0, _FileData,
                        ComDataLink.GetInstance(_ComControlInstance).MaxPayloadLength);

                    _Log.Write("Adding " + fragments.Length.ToString() + " linear write signals");

                    foreach (SignalLinearWrite signal in fragments)
                    {
                        _SignalListOut.Add(signal);
                    }
                    break;

                case CommandCode.CommandLinearWrite:
                    SignalLinearWrite signalWrite = new SignalLinearWrite();
                    signalWrite.HandleReturn(frame);
                    _SignalListIn.Add(signalWrite);

                    if (signalWrite.Status != CommandState.StatusOK)
                    {
                        Abort(JobAbortReason.RemoteDataNotFound);
                        return true;
                    }

                    //Wurde die letzte Antwot empfangen?
                    if (_SignalListOut.Count == _SignalListIn.Count)
                    {
                        //die letzte Anfrage an den Smartcom: File schliessen
                        SignalFileClose signalClose = new SignalFileClose();
                        signalClose.Channel = signalWrite.Channel;
                        _SignalListOut.Add(signalClose);
                    }
                    break;

                // The close reply needs nothing beyond being marked executed below; it is not
                // added to _SignalListIn.
                case CommandCode.CommandFileClose:
                    break;

                default:
                    _Log.WriteError("Unhandled signal: " + command.ToString());
                    break;
            }

            _ActualSignal.State = SignalState.Executed;
            base.HandleReceivedSignal(command, frame);
            return true;
        }

        #endregion
    }
}

/*
 * Owns one HTML log file per writer, plus a background thread that drains a queue of formatted
 * rows into that file. GetInstance builds three writers on its first call: instances 0 and 1 and
 * the general instance. Each constructor does its work only when logging is already enabled. It
 * prepares the log folder, copies the stylesheet from an embedded resource, archives and prunes
 * old logs once per process, starts a fresh file with a header and starts the thread. Callers only
 * enqueue under a lock. The thread writes queued rows about once per second, rolls over to a new
 * numbered file when one grows past MaxFileSize, and closes the HTML when the application exits.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Symelor.Garlenor.SmartCom.Update;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.SmartCom.Control
{
  [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", MessageId = "Writer")]
  internal class SystemLogWriter
  {
    #region Properties

    internal string CssFileName
    {
      get { return ("smartcom.css"); }
    }

    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal static bool LogEnabled
    {
      get { return (_LogEnabled); }
      set { _LogEnabled = value; }
    }

    /// <summary>
    /// The name starts with the static startup time to the minute, then the instance number unless
    /// it is GeneralInstance, then the four-digit roll-over counter. For example, instance 1 after
    /// eleven roll-overs ends in "_1_0012.html", and the general writer's first file ends in
    /// "_0001.html" right after the minute.
    /// </summary>
    internal string FileName
    {
      get
      {
        int year = _StartupTime.Year % 2000;
        int month = _StartupTime.Month;
        int day = _StartupTime.Day;
        int hour = _StartupTime.Hour;
        int minute = _StartupTime.Minute;
        string s = "SmartComLog_" +
          year.ToString("00") + month.ToString("00") + day.ToString("00") + "_" +
          hour.ToString("00") + minute.ToString("00");
        if (_Instance != SystemLog.GeneralInstance)
        {
          s += "_" + _Instance.ToString();
        }
        s += "_" + _LogCounter.ToString("0000");
        s += ".html";
        return s;
      }
    }

    internal string FullFileName
    {
      get { return (Path.Combine(LogPath, FileName)); }
    }

    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long"),
    SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal static int MaxFileSize
    {
      get { return (_MaxFileSize); }
      set { _MaxFileSize = value; }
    }

    internal static int LogArchiveDuration
    {
        get { return (_LogArchiveDuration); }
        set { _LogArchiveDuration = value; }
    }
    #endregion

    #region Private Properties
    internal string LogPath
    {
      get { return (SmartComInterface.LogFilePath); }
    }

    #endregion

    #region Members
    private static int _MaxFileSize = 500000;
    private int _Instance;
    private Queue _Queue;
    private Thread _WriterThread;
    private StreamWriter _StreamWriter;
    /// <summary>
    /// GetInstance fills this table: slots 0 and 1 hold those instances, and slot 2 holds
    /// GeneralInstance.
    /// </summary>
    private static SystemLogWriter[] _This = null;
    private bool _AppRunning;
    private int _Interesting;
    private static bool _LogEnabled = false;
    private ArrayList _MarkerList;
    /// <summary>
    /// This field is static and every constructor resets it, so all writers build their file names
    /// from the latest construction time.
    /// </summary>
    private static DateTime _StartupTime;
    private int _LogCounter;
    private static bool _OldFilesDeleted = false;
    private static int _LogArchiveDuration = 5;
    #endregion

    #region Public Methods - Instance
    /// <summary>
    /// GeneralInstance maps to slot 2; any other number indexes the table directly. So 2 also
    /// returns the general writer, and numbers outside 0 to 2 throw IndexOutOfRangeException.
    /// Writers are never rebuilt, so LogEnabled must be true before this first call for any writer
    /// to log.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "SmartCom.Log.SystemLogWriter.GetInstance(System.Int32)"), 
    SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
    internal static SystemLogWriter GetInstance(int instance)
    {
      if (_This == null)
      {
        _This = new SystemLogWriter[3];
        for (int i = 0; i < 2; i++)
        {
          _This[i] = new SystemLogWriter(i);
        }
        _This[2] = new SystemLogWriter(SystemLog.GeneralInstance);
      }
      if (instance == SystemLog.GeneralInstance)
      {
        return (_This[2]);
      }
      return (_This[instance]);
    }
    #endregion

    #region Private Methods - Instance

    static SystemLogWriter()
    {
      SmartComInterface.SetDynamicProperties(null);
    }

    /// <summary>
    /// With logging disabled the writer stays empty: _Queue remains null, so Write and
    /// WriteRegisteredText drop everything and no thread runs.
    /// </summary>
    private SystemLogWriter(int instance)
    {
      if (!_LogEnabled)
      {
        return;
      }

      _Instance = instance;
      _StartupTime = DateTime.Now;
      _LogCounter = 1;
      _Queue = new Queue();
      _MarkerList = new ArrayList();
      if (!Directory.Exists(LogPath))
      {
        Directory.CreateDirectory(LogPath);
      }
      try
      {
        // The stylesheet is copied only if it is missing. Failures are reported to Logger, and the
        // log file is still created.
        string fileName = System.IO.Path.Combine(LogPath, CssFileName);
        if (!System.IO.File.Exists(fileName))
        {
          StreamReader inputFile =
            new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Symelor.Garlenor.SmartCom.Resources.smartcom.css"));
          string line;
          using (System.IO.StreamWriter outputFile = new System.IO.StreamWriter(fileName))
          {
            while ((line = inputFile.ReadLine()) != null)
            {
              outputFile.WriteLine(line);
            }
          } // End of using(StreamWriter outputFile);
        }
      }
      catch (Exception ex)
      {
        if (Logger.IsOn)
          Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
      }
      // Only the first enabled writer, instance 0, runs the cleanup, and it does so before
      // creating its own file.
      if (!_OldFilesDeleted)
      {
        DeleteOldLogfiles(LogPath);
        _OldFilesDeleted = true;
      }
      // A leftover file with the same name is removed so the log starts fresh. If the delete
      // fails, the failure is ignored and new text is appended to the old file.
      try 
      {
          if (System.IO.File.Exists(FullFileName) == true)
          {
              System.IO.File.Delete(FullFileName);
          }
      }
      catch
      {
      }
      _StreamWriter = System.IO.File.AppendText(FullFileName);
      _StreamWriter.AutoFlush = true;
      // The header opens the <table> that every queued row goes into.
      WriteHeader();

      // It runs as a background thread at lowest priority, so it does not keep the process alive.
      _WriterThread = new Thread(WriterThread);
      _WriterThread.Name = ("Log Writer #" + instance.ToString());
      _WriterThread.IsBackground = true;
      _WriterThread.Priority = ThreadPriority.Lowest;
      _WriterThread.Start();
    }

    private void WriteHeader()
    {
      _StreamWriter.WriteLine("<html>");
      _StreamWriter.WriteLine("<head>");
      _StreamWriter.WriteLine("<LINK rel=\"stylesheet\" type=\"text/css\" href=\"./" + CssFileName + "\">");
      _StreamWriter.WriteLine("<meta name=\"Generator\" content=\"" + ToString() + "\">");
      _StreamWriter.WriteLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\">");
      _StreamWriter.WriteLine("<meta name=\"author\" content=\"" + Environment.UserName +
                              "@" + Environment.MachineName + "\">\n");
      _StreamWriter.WriteLine("<meta name=\"description\" content=\"SmartCom Debugging Information\">");
      _StreamWriter.WriteLine("<title>SmartCom Log " + DateTime.Now.ToString() + "</title>");
      _StreamWriter.WriteLine("</head>\n<body>");
      _StreamWriter.WriteLine("<h1>SmartCom-Log \"Ant\" #" + _LogCounter.ToString() +
                              ", created:" + DateTime.Now.ToString() + "</h1>");
      // Build is taken as days and Revision, doubled, as seconds after BuildDateRef. For example,
      // Build 10 and Revision 100 give 10 days and 200 seconds past that reference.
      int BuildTimeSpanMilliseconds = Assembly.GetExecutingAssembly().GetName().Version.Build;
      int BuildTimeSpanSeconds = Assembly.GetExecutingAssembly().GetName().Version.Revision * 2;
      TimeSpan BuildTimeSpan = new TimeSpan(BuildTimeSpanMilliseconds, 0, 0, BuildTimeSpanSeconds, 0);
      DateTime BuildDateRef = new DateTime(2000, 1, 1, 0, 0, 0);
      DateTime BuildDate = BuildDateRef + BuildTimeSpan;
      _StreamWriter.WriteLine("SmartCom-Version  : " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "<br>");
      _StreamWriter.WriteLine("PD Version range  : " + PdFirmwareVersion.MinimalVersion.ToString() + " - " + PdFirmwareVersion.MaximalVersion.ToString() + "<br>");
      _StreamWriter.WriteLine("Build Date        : " + BuildDate.ToString() + "<br>");
      _StreamWriter.WriteLine("<table>");
    }

    [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.Substring(System.Int32,System.Int32)"),
    SuppressMessage("Microsoft.Performance", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "outputFile")]
    private void DeleteOldLogfiles(string path)
    {
      DirectoryInfo logPathInfo = new DirectoryInfo(path);
      // First pass: zip archives older than _LogArchiveDuration days, or smaller than 200 bytes,
      // are deleted; a delete that fails is skipped.
      FileInfo[] logFiles = logPathInfo.GetFiles("SmartComLog*.html.zip");
      if (logFiles != null)
      {
        foreach (FileInfo fi in logFiles)
        {
          TimeSpan ts = DateTime.Now.Subtract(fi.CreationTime);
          if ((ts.TotalDays > _LogArchiveDuration) || (fi.Length < 200))
          {
            try
            {
              fi.Delete();
            }
            catch
            {
            }
          }
        }
      }

      try
      {
        // Second pass: each instance 0 first file ("_0_0001.html") stands for one run. If that
        // file is over 500 bytes and has no archive yet, every log file sharing its first 23
        // characters goes into a new zip along with the stylesheet, and the originals are deleted.
        // Those 23 characters are "SmartComLog_", six date digits, an underscore and four
        // hour-minute digits.
        logFiles = logPathInfo.GetFiles("SmartComLog*_0_0001.html");
        if (logFiles != null)
        {
          FileInfo[] logFilesAll = logPathInfo.GetFiles("SmartComLog*.html");
          string LogFilePath = "";
          foreach (FileInfo fi in logFiles)
          {
            try
            {
              LogFilePath = fi.FullName;
              if ((fi.Length > 500) && (File.Exists(fi.FullName + ".zip") == false))
              {
                using (var archiveFileStream = File.Open(fi.FullName + ".zip", FileMode.CreateNew))
                using (var archive = new System.IO.Compression.ZipArchive(archiveFileStream, System.IO.Compression.ZipArchiveMode.Create))
                {
                  foreach (FileInfo lfi in logFilesAll)
                  {
                    if (lfi.Name.StartsWith(fi.Name.Substring(0, 23)))
                    {
                      using (BinaryWriter entryWriter = new BinaryWriter(archive.CreateEntry(lfi.Name).Open()))
                      {
                        // FileShare.ReadWrite lets the copy open a file that a writer may still
                        // hold open.
                        FileStream fs = new FileStream(lfi.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        byte[] bytes = new byte[fs.Length];
                        fs.Read(bytes, 0, bytes.Length);
                        fs.Close();
                        entryWriter.Write(bytes);
                        entryWriter.Flush();
                      } // End of using (BinaryWriter entryWriter;
                      try
                      {
                        lfi.Delete();
                      }
                      catch
                      {
                        if (Logger.IsOn)
                          Logger.Log(MethodBase.GetCurrentMethod(), LogLevel.Warning, "Can not delete " + lfi.Name);
                      }
                    }
                  }
                  if (File.Exists(Path.Combine(LogPath, CssFileName)))
                  {
                    using (BinaryWriter br = new BinaryWriter(archive.CreateEntry(CssFileName).Open()))
                    {
                      FileStream fs = new FileStream(Path.Combine(LogPath, CssFileName), FileMode.Open, FileAccess.Read);
                      byte[] bytes = new byte[fs.Length];
                      fs.Read(bytes, 0, bytes.Length);
                      fs.Close();
                      br.Write(bytes);
                      br.Flush();
                    } // End of using (BinaryWriter br;
                  } // end of if (File.Exists(Path.Combine(LogPath, CssFileName)))
                } // End of using(FileStream fs = File.Open(fi.FullName + ".zip", FileMode.CreateNew);
              } // End of if fi.Length > 500
            }
            catch (Exception ex)
            {
              // _Queue already exists at this point in the constructor, so this message is queued
              // into the new log.
              Write("Error in DeleteOldLogfiles:" + LogFilePath + " " + ex.Message);
              if (Logger.IsOn)
                Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
            }
          } // End of foreach (FileInfo fi in logFiles);
        } // End of if (logFiles != null)
      } // End of try
      catch (Exception ex)
      {
        if (Logger.IsOn)
          Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
      }
    }

    internal void MarkAsInteresting(int weight)
    {
      _Interesting += weight;
    }

    /// <summary>
    /// Only queues the text; the writer thread does the file I/O. The text is dropped when logging
    /// is disabled or the writer was built without a queue.
    /// </summary>
    internal void Write(string text)
    {
      if (_LogEnabled && (_Queue != null))
      {
        lock (_Queue)
        {
          _Queue.Enqueue(text);
        }
      }
    }

    /// <summary>
    /// Queues exactly like Write.
    /// </summary>
    internal void WriteRegisteredText(string text)
    {
      if (_LogEnabled && (_Queue != null))
      {
        lock (_Queue)
        {
          _Queue.Enqueue(text);
        }
      }
    }

    /// <summary>
    /// Loops until the application exits. While logging is enabled, it drains the queue, sleeps one
    /// second and counts the pass; while logging is disabled, it only sleeps two seconds. The lock
    /// is held during writing, so callers of Write wait while a drain runs.
    /// </summary>
    private void WriterThread()
    {
      int seconds = 0;
      bool headerNeeded = false;


      _AppRunning = true;
      // ApplicationExit clears _AppRunning, and the loop then ends after its current sleep.
      Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
      try
      {
        while (_AppRunning)
        {
          if (_LogEnabled)
          {
            lock (_Queue)
            {
              while (_Queue.Count > 0)
              {
                string s = (string)_Queue.Dequeue();
                if (s != null)
                {
                  _StreamWriter.WriteLine(s);
                }
              }
            }
            Thread.Sleep(1000);
            seconds++;
            // Every 60th pass, about once a minute, the file is closed so its size on disk can be
            // read. If it exceeds _MaxFileSize, _LogCounter goes up and FileName changes. The
            // reopen below then starts a new file that needs its own header; otherwise the same
            // file is reopened for appending.
            if ((seconds % 60) == 0)
            {
              // Check file size
              _StreamWriter.Flush();
              _StreamWriter.Close();
              DirectoryInfo currentDirectoryInfo = new DirectoryInfo(LogPath);
              FileInfo[] currentFiles = currentDirectoryInfo.GetFiles(FileName);
              if ((currentFiles != null) && (currentFiles.Length > 0))
              {
                if (currentFiles[0].Length > _MaxFileSize)
                {
                  _LogCounter++;
                  headerNeeded = true;
                }
              }
              _StreamWriter = File.AppendText(FullFileName);

              _StreamWriter.AutoFlush = true;
              if (headerNeeded == true)
              {
                WriteHeader();
                headerNeeded = false;
              }
            }
          }
          else // End of if (_LogEnabled)
          {
            Thread.Sleep(2000);
          }
        } // End of while (_AppRunning)
      } // End of try
      catch (ThreadAbortException tae)
      {
        // Any exception ends the loop. It is only written to the console, and the file is still
        // closed below.
        Console.WriteLine("ThreadAbortException :" + tae.Message);
      }
      catch (Exception ex)
      {
        Console.WriteLine("General Exception :" + ex.Message);
      }
      Console.WriteLine("Log Writing Thread #" + _Instance.ToString() + " says Goodbye!");
      // Close all remaining tags.
      try
      {
        // Closes the table and the document that WriteHeader opened.
        _StreamWriter.WriteLine("</table>");
        _StreamWriter.WriteLine("</body>\n</html>");
        _StreamWriter.Close();
      }
      catch (Exception ex)
      {
        if (Logger.IsOn)
          Logger.LogCatch(MethodBase.GetCurrentMethod(), ex);
      }
    }

    private void Application_ApplicationExit(object sender, EventArgs e)
    {
      _AppRunning = false;
    }
    #endregion
  }
}

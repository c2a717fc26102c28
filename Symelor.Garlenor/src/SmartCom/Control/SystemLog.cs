/*
 * Turns log calls into HTML table rows, each holding a time stamp, a module name and the message,
 * and queues them on the SystemLogWriter picked by the instance number given at construction.
 * Warnings, errors, exceptions and firmware messages are wrapped in a div whose class comes from
 * CssClass. These four calls also add a weight to that writer through MarkAsInteresting. A static
 * flag set by WriteSeparatorLine is shared by all SystemLog objects, and whichever one formats the
 * next plain row consumes it.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Symelor.Garlenor.SmartCom.Control
{
  [Serializable()]
  internal class SystemLog
  {
    #region Enumerators
    /// <summary>
    /// Each member's numeric value indexes _CssClassNames, so the members and the names must stay
    /// in the same order and count.
    /// </summary>
    internal enum CssClass
    {
      Neutral = 0,
      SendFrame,
      ReceiveFrame,
      DebuggingInfo,
      Warning,
      Error,
      Exception,
      FirmwareMessage
    }
    #endregion

    #region Constants
    /// <summary>
    /// GetInstance routes this instance number to the third writer slot, and FileName leaves it out
    /// of log file names; other instance numbers index the writer table directly.
    /// </summary>
    internal const int GeneralInstance = 12000;
    #endregion

    #region Members
    private readonly string[] _CssClassNames = { "N", "SF", "RF", "DE", "WA", "ER", "EX", "FM" };
    private string _ModuleName;
    private const int _MaxModuleNameLength = 40;
    private int _Instance;
    private static bool _SeparatorRequired;
    #endregion

    #region Public Methods

    /// <summary>
    /// Calling GetInstance here makes sure this instance's writer exists before any text is queued,
    /// and the first call creates all writers. A number outside 0 to 2 that is not GeneralInstance
    /// throws at this point.
    /// </summary>
    [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "SmartCom.Log.SystemLog.#ctor(System.Int32,System.String)")]
    internal SystemLog(int instance, string moduleName)
    {
      _ModuleName = FormatModuleName(moduleName);
      _Instance = instance;
      SystemLogWriter.GetInstance(instance);
    }
    #endregion

    #region ModuleName Methods

    internal void OverrideModuleName(string moduleName)
    {
      _ModuleName = FormatModuleName(moduleName);
    }

    /// <summary>
    /// Names shorter than 40 characters are padded and then trimmed back, so only their surrounding
    /// spaces change. Longer names keep their last 40 characters, so a 45-character name loses its
    /// first 5. A null name throws NullReferenceException.
    /// </summary>
    private static string FormatModuleName(string moduleName)
    {
      string ModuleName = "";
      if (moduleName.Length < _MaxModuleNameLength)
      {
        ModuleName = moduleName + new string(' ', _MaxModuleNameLength - moduleName.Length);
      }
      else
      {
        ModuleName = moduleName.Substring(moduleName.Length - _MaxModuleNameLength, _MaxModuleNameLength);
      }
      return ModuleName.Trim();
    }
    #endregion

    #region Format Methods

    /// <summary>
    /// While a separator is pending, this row is written with class HR and the flag is cleared, so
    /// exactly one row carries the separator.
    /// </summary>
    private string Format(string line)
    {
      if (_SeparatorRequired)
      {
        _SeparatorRequired = false;
        return Format(line, "HR");
      }

      string TimeStamp = DateTime.Now.Hour.ToString("00") + ":" +
                         DateTime.Now.Minute.ToString("00") + ":" +
                         DateTime.Now.Second.ToString("00") + ":" +
                         DateTime.Now.Millisecond.ToString("000");
      return "<tr><td>" + TimeStamp + "</td><td>" + _ModuleName + "</td><td>" + line + "</td></tr>";
    }

    /// <summary>
    /// Uses the same row layout, with the class attribute on all three cells.
    /// </summary>
    private string Format(string line, string cssClass)
    {
      string TimeStamp = DateTime.Now.Hour.ToString("00") + ":" +
                         DateTime.Now.Minute.ToString("00") + ":" +
                         DateTime.Now.Second.ToString("00") + ":" +
                         DateTime.Now.Millisecond.ToString("000");
      return "<tr><td class=\"" + cssClass + "\">" + TimeStamp + "</td><td class=\"" + cssClass + "\">" + _ModuleName + "</td><td class=\"" + cssClass + "\">" + line + "</td></tr>";
    }


    #endregion

    #region Static Convenience Writers

    /// <summary>
    /// Builds a throwaway SystemLog for a single message. The writer it reaches persists, so the
    /// text still lands in that instance's file.
    /// </summary>
    internal static void WriteStatic(int instance, string moduleName, string text)
    {
      SystemLog systemLog = new SystemLog(instance, moduleName);
      systemLog.Write(text);
    }

    internal static void WriteExceptionStatic(int instance, string moduleName, Exception ex)
    {
      SystemLog systemLog = new SystemLog(instance, moduleName);
      systemLog.WriteException(ex);
    }

    #endregion

    #region Public Writers Methods

    [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.Replace(System.String,System.String)")]
    internal void Write(string text)
    {
      // Newlines get a <br> so the break shows in the HTML; WriteTCPLog skips this step.
      text = text.Replace("\n", "<br>\n");
      SystemLogWriter.GetInstance(_Instance).Write(Format(text));
    }

    internal void WriteTCPLog(string text)
    {
      string s = text;
      SystemLogWriter.GetInstance(_Instance).Write(Format(s));
    }

    internal void WriteDebug(string text)
    {
      string s = GetOpenCssDiv(CssClass.DebuggingInfo) + text + GetCloseCssDiv();
      SystemLogWriter.GetInstance(_Instance).Write(Format(s));
    }

    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1"),
    SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    internal void WriteWarning(string text)
    {
      // In the writer's running total, warnings weigh 1, errors 3, firmware messages 10 and
      // exceptions 15.
      string s = GetOpenCssDiv(CssClass.Warning) + text + GetCloseCssDiv();
      SystemLogWriter.GetInstance(_Instance).WriteRegisteredText(Format(s));
      SystemLogWriter.GetInstance(_Instance).MarkAsInteresting(1);
    }

    internal void WriteError(string text)
    {
      string s = GetOpenCssDiv(CssClass.Error) + text + "</B>" + GetCloseCssDiv();
      SystemLogWriter.GetInstance(_Instance).WriteRegisteredText(Format(s));
      SystemLogWriter.GetInstance(_Instance).MarkAsInteresting(3);
    }

    /// <summary>
    /// Frame 1 of a fresh StackTrace is the direct caller of this method, and its type and method
    /// name head the entry. When the call comes through WriteExceptionStatic, that caller is
    /// WriteExceptionStatic itself. The message goes in an Error div, and the exception's own stack
    /// trace goes in an Exception div with line breaks.
    /// </summary>
    internal void WriteException(Exception ex)
    {
      StackTrace st = new StackTrace();
      string s = st.GetFrame(1).GetMethod().Name;
      string cs = st.GetFrame(1).GetMethod().ReflectedType.Name;
      string es = GetOpenCssDiv(CssClass.Error) + "Exception in: " + cs + "/" + s + "<br>\n" +
        ex.Message + GetCloseCssDiv() + "<br>";
      es += GetOpenCssDiv(CssClass.Exception) + ex.StackTrace.Replace("\n", "<br>\n") + GetCloseCssDiv();
      SystemLogWriter.GetInstance(_Instance).WriteRegisteredText(Format(es));
      SystemLogWriter.GetInstance(_Instance).MarkAsInteresting(15);
    }

    [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "SmartCom.Log.SystemLog.Write(System.String,System.Int32)"),
    SuppressMessage("Microsoft.Globalization", "CA1305:Specify IFormatProvider", MessageId = "System.Convert.ToString(System.Int32,System.Int32)"),
    SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "SmartCom.Log.SystemLog.Write(System.String,System.Int32)")]
    internal void Write(string text, int val)
    {
      string s = text;
      s += ": ";
      // Formats as lower-case hex without padding: 255 gives "0xff". A negative value shows its
      // two's complement, so -1 gives "0xffffffff".
      s += "0x" + Convert.ToString(val, 16);
      SystemLogWriter.GetInstance(_Instance).Write(Format(s));
    }

    [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "SmartCom.Log.SystemLog.Write(System.String,System.String)")]
    internal void Write(string text, string val)
    {
      string s = text + ": " + val;
      SystemLogWriter.GetInstance(_Instance).Write(Format(s));
    }

    internal void WriteFirmwareMessage(string text)
    {
      string s = GetOpenCssDiv(CssClass.FirmwareMessage) + text + GetCloseCssDiv();
      SystemLogWriter.GetInstance(_Instance).MarkAsInteresting(10);
      SystemLogWriter.GetInstance(_Instance).WriteRegisteredText(Format(s));
    }

    [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.Replace(System.String,System.String)"),
    SuppressMessage("Microsoft.Globalization", "CA1305:Specify IFormatProvider", MessageId = "System.Byte.ToString(System.String)"),
    SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "SmartCom.Log.SystemLog.WriteFrame(System.Byte[])")]
    internal void Write(string text, byte[] array)
    {
      Write(text, array, CssClass.Neutral);
    }

    [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.Replace(System.String,System.String)"),
    SuppressMessage("Microsoft.Globalization", "CA1305:Specify IFormatProvider", MessageId = "System.Byte.ToString(System.String)"),
    SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "SmartCom.Log.SystemLog.WriteFrame(System.Byte[])")]
    internal void Write(string text, byte[] array, CssClass css)
    {
      // Writes two rows: the caption, then the bytes as space-separated, two-digit, upper-case hex
      // inside a div of the chosen class. For example, {0x0A, 0xFF} gives "0A FF ".
      SystemLogWriter.GetInstance(_Instance).Write(Format(text));
      string s = "";
      foreach (byte b in array)
      {
        if (b < 16)
        {
          s = s + "0" + b.ToString("X") + " ";
        }
        else
        {
          s = s + b.ToString("X") + " ";
        }
      }
      SystemLogWriter.GetInstance(_Instance).Write(Format("<div class=\"" + GetCssClass(css) + "\">" + s + "</div>"));
    }

    /// <summary>
    /// Only sets the flag; nothing is written until the next plain row.
    /// </summary>
    internal void WriteSeparatorLine()
    {
      _SeparatorRequired = true;
    }

    [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "SmartCom.Log.SystemLog.WriteStateChange(System.String,System.String)")]
    internal void WriteStateChange(string oldState, string newState)
    {
      string s = "State change: " + oldState + " -> " + newState;
      SystemLogWriter.GetInstance(_Instance).Write(Format(s));
    }

    /// <summary>
    /// Level 1 uses H2, level 2 uses H3, and any other value uses H4. The parts go straight to the
    /// writer without Format, so the title has no time stamp and does not consume a pending
    /// separator. Empty lines are skipped, and a null line throws.
    /// </summary>
    internal void WriteTitle(int level, string line1, string line2, string line3)
    {
      string divTag;
      if (level == 1)
      {
        divTag = "H2";
      }
      else
      {
        if (level == 2)
        {
          divTag = "H3";
        }
        else
        {
          divTag = "H4";
        }
      }
      SystemLogWriter.GetInstance(_Instance).Write("<tr><td colspan=3><" + divTag + ">");
      if (line1.Length > 0)
      {
        SystemLogWriter.GetInstance(_Instance).Write(line1 + "<br>");
      }
      if (line2.Length > 0)
      {
        SystemLogWriter.GetInstance(_Instance).Write(line2 + "<br>");
      }
      if (line3.Length > 0)
      {
        SystemLogWriter.GetInstance(_Instance).Write(line3 + "<br>");
      }
      SystemLogWriter.GetInstance(_Instance).Write("</" + divTag + "></td></tr>");
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Indexes the name table by enum value; a value outside the eight members throws
    /// IndexOutOfRangeException.
    /// </summary>
    private string GetCssClass(SystemLog.CssClass css)
    {
      return _CssClassNames[(int)css];
    }

    private string GetOpenCssDiv(SystemLog.CssClass css)
    {
      return "<div class=\"" + GetCssClass(css) + "\">";
    }

    private string GetCloseCssDiv()
    {
      return "</div>";
    }
    #endregion
  }
}

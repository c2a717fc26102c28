/*
 * Read-only record of one log call. The constructor captures local time and the creating thread's
 * managed id, so the timestamp and thread show when and where the item was built, not when a sink
 * writes it.
 */
using System;
using System.Reflection;
using System.Threading;

namespace Symelor.Shared.Diagnostics
{
	[Serializable]
	internal class LogItem
	{
		private DateTime _LogDateTime;
		private LogLevel _LogLevel;
		private MethodBase _Method;
		private string _LogMessage;
		private int _ThreadId;

		internal DateTime LogDateTime
		{
			get
			{
				return _LogDateTime;
			}
		}

		internal LogLevel LogLevel
		{
			get
			{
				return _LogLevel;
			}
		}

		/// <summary>
		/// 	The level's own name (Error, Warning, Info or Debug); ToString of a level with other names may give any of them.
		/// </summary>
		internal string LogLevelName
		{
			get
			{
				// Levels 0 to 3 index this array directly, so the alias Warn (value 1) yields
				// "Warning". A value outside that range, such as (LogLevel)7, falls back to
				// ToString, which prints the number 7.
				var names = new[] { "Error", "Warning", "Info", "Debug" };
				return (int)_LogLevel >= 0 && (int)_LogLevel < names.Length ? names[(int)_LogLevel] : _LogLevel.ToString();
			}
		}

		internal MethodBase Method
		{
			get
			{
				return _Method;
			}
		}

		internal string LogMessage
		{
			get
			{
				return _LogMessage;
			}
		}

		internal int ThreadId
		{
			get
			{
				return _ThreadId;
			}
		}

		internal LogItem(MethodBase method, LogLevel logLevel, string logMessage)
		{
			_LogDateTime = DateTime.Now;
			_Method = method;
			_LogLevel = logLevel;
			_LogMessage = logMessage;
			_ThreadId = Thread.CurrentThread.ManagedThreadId;
		}
	}
}

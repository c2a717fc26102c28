/*
 * Pairs a maximum log level with a namespace prefix. The configuration reader creates these, and
 * the logger sorts them and matches type names against them.
 */
using System;

namespace Symelor.Shared.Diagnostics
{
	internal class LogType : IComparable<LogType>
	{
		private readonly LogLevel _logLevel;
		private readonly string _logNamespace;

		internal LogLevel LogLevel
		{
			get
			{
				return _logLevel;
			}
		}

		internal string LogNamespace
		{
			get
			{
				return _logNamespace;
			}
		}

		internal LogType(LogLevel logLevel, string logNamespace)
		{
			_logLevel = logLevel;
			_logNamespace = logNamespace;
		}

		public override string ToString()
		{
			return $"LogLevel: {LogLevel}; Namespace: {LogNamespace}";
		}

		public int CompareTo(LogType other)
		{
			// The string comparison result is inverted, so List.Sort orders namespaces descending.
			// For example, "A.B" compared with "A" gives a positive result, which becomes -1, so
			// "A.B" sorts before its prefix "A".
			int result = LogNamespace.CompareTo(other.LogNamespace);
			if (result == 0)
			{
				return 0;
			}
			if (result > 0)
			{
				return -1;
			}
			return 1;
		}

		internal static LogType CreateObject(string logLevel, string logNamespace)
		{
			// Only these four exact, case-sensitive names are accepted. Aliases such as "Warn" or
			// "debug" return null.
			switch (logLevel)
			{
				case "Error":
					return new LogType(LogLevel.Error, logNamespace);

				case "Warning":
					return new LogType(LogLevel.Warning, logNamespace);

				case "Info":
					return new LogType(LogLevel.Info, logNamespace);

				case "Debug":
					return new LogType(LogLevel.Debug, logNamespace);

				default:
					return null;
			}
		}
	}
}

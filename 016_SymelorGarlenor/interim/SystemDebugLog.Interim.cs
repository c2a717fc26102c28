// Interim stand-in for src/SmartCom/Control/SystemDebugLog.cs, compiled only while SmartCom is left
// out of the build (its SystemLog/SystemLogWriter need SmartComInterface). Same members; the lines
// go to System.Diagnostics.Trace. Drop this file from the csproj once SmartCom builds.
using System;

namespace Symelor.Garlenor.SmartCom.Control
{
	internal class SystemDebugLog
	{
		public static void WriteLine(String line)
		{
			System.Diagnostics.Trace.WriteLine(line, "SystemDebugLog");
		}

		public static void WriteLine(String line, String category)
		{
			System.Diagnostics.Trace.WriteLine(category + ": " + line, "SystemDebugLog");
		}
	}
}

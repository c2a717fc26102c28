/*
 * Writes debug text, optionally prefixed "category: ", through a single SystemLog created on first
 * use.
 */
using System;
using Symelor.Garlenor.Common;

namespace Symelor.Garlenor.SmartCom.Control
{
	internal class SystemDebugLog
	{
		public static void WriteLine(String line)
		{
			Write(line);

		}

        public static void WriteLine(String line, String category)
		{
			Write(category + ": " + line);
		}
		#region internal

		private static void Write(String text)
		{
			// Created lazily so that no log exists until something is written.
			if (_Log == null)
			{
				_Log = new SystemLog(0, "SystemDebugLog");
			}
			_Log.WriteDebug(text);
		}
		#endregion internal

		#region private variables

		private static SystemLog _Log;

		#endregion
	}
}

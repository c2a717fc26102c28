/*
 * Holds the parsed settings. Both lists start empty and are filled in place through their getters,
 * and IsOn stays null unless the file sets it.
 */
using System.Collections.Generic;

namespace Symelor.Shared.Diagnostics
{
	internal class LoggerConfiguration
	{
		private readonly List<OutputType> _outputTypes;
		private readonly List<LogType> _logTypes;

		internal List<OutputType> OutputTypes
		{
			get
			{
				return _outputTypes;
			}
		}

		internal List<LogType> LogTypes
		{
			get
			{
				return _logTypes;
			}
		}

		internal bool? IsOn { get; set; }

		internal LoggerConfiguration()
		{
			_outputTypes = new List<OutputType>();
			_logTypes = new List<LogType>();
			IsOn = null;
		}
	}
}

/*
 * Describes one output destination. The private constructor means instances come only from
 * CreateObject, which maps exact, case-sensitive destination names to LogDestination values and
 * returns null for any other name.
 */
namespace Symelor.Shared.Diagnostics
{
	internal class OutputType
	{
		private readonly LogDestination _destination;
		private readonly string _filePath;

		public LogDestination Destination
		{
			get
			{
				return _destination;
			}
		}

		public string FilePath
		{
			get
			{
				return _filePath;
			}
		}

		private OutputType(LogDestination destination, string filePath)
		{
			_destination = destination;
			_filePath = filePath;
		}

		internal static OutputType CreateObject(string destination, string filePath)
		{
			switch (destination)
			{
				case "Debug":
					// Only TextFile keeps the path; for Debug and Console any filePath value is
					// dropped.
					return new OutputType(LogDestination.Debug, null);

				case "Console":
					return new OutputType(LogDestination.Console, null);

				case "TextFile":
					return new OutputType(LogDestination.TextFile, filePath);

				default:
					return null;
			}
		}
	}
}

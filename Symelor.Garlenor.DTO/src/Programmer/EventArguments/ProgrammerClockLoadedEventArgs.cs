/*
 * Completion arguments for reading the programmer clock, returning the specific result and the
 * clock value in CurrentUtcDateTime.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
	[Serializable]
	[DataContract]
	public class ProgrammerClockLoadedEventArgs : ExecutedEventArgs
	{
		[DataMember]
		public Results.LoadProgrammerClockResult SpecificResult { get; set; }

		[DataMember]
		public DateTime CurrentUtcDateTime { get; set; }
	}
}

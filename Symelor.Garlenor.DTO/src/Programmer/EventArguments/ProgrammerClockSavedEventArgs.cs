/*
 * Completion arguments for setting the programmer clock from SaveClockContext; it adds only a
 * specific result.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
	[Serializable]
	[DataContract]
	public class ProgrammerClockSavedEventArgs : ExecutedEventArgs
	{
		[DataMember]
		public Results.SaveProgrammerClockResult SpecificResult { get; set; }
	}
}

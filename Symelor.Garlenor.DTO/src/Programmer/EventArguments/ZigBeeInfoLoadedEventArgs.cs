/*
 * Completion arguments for reading ZigBee information, returning the specific result and a
 * ZigBeeInfo object.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
	[Serializable]
	[DataContract]
	public class ZigBeeInfoLoadedEventArgs : ExecutedEventArgs
	{
		[DataMember]
		public Results.LoadZigBeeInfoResult SpecificResult { get; set; }

		[DataMember]
		public ZigBeeInfo Info { get; set; }

	}
}

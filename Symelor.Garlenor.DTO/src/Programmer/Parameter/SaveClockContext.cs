/*
 * Request context carrying the DateTime to write; its Kind is not checked here.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
	[Serializable]
	[DataContract]
	public class SaveClockContext : ContextBase
	{
		[DataMember]
		public DateTime UtcDateTime { get; set; }
	}
}

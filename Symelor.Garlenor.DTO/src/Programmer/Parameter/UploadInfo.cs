/*
 * One upload result entry, pairing the requested programmer file header with the configuration
 * file, traceback and feedback data read back for it.
 */
using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.DTO.Programmer.Parameter
{
	[Serializable]
	[DataContract]
	public class UploadInfo
	{
		[DataMember]
        public ActuatorFile UploadedActuatorConfigurationFile { get; set; }

		[DataMember]
		public ActuatorTraceback UploadedTraceBackFile { get; set; }

        [DataMember]
        public ActuatorFeedback UploadedFeedbackFile { get; set; }

		[DataMember]
		public ProgrammerFileHeader RequestedProgrammerFile { get; set; }
	}
}

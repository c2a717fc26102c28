using System;
using System.Text;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Utility;

namespace Symelor.Garlenor.DTO.Programmer.Content
{
    /// <summary>
    /// This information is required to be able to 
    /// inform the user which master is required for the action
    /// and which was presented before.
    /// </summary>
    [Serializable]
    [PD1364Compatible]
    public class MasterPresentationInfo : IStringBuilderAppendable
    {
        /// <summary>
        /// Master the actuator requires (actuator in safe mode)
        /// </summary>
        [PD1364Compatible]
        public ActuatorLoginMaster RequiredMaster { get; set; }
        
        /// <summary>
        /// Master which was presented before, but did not apply
        /// e.g. because secret was wrong
        /// and actuator is locked for now.
        /// </summary>
		[PD1364Compatible]
        public ActuatorLoginMaster PresentMedia { get; set; }


        // Required by IStringBuilderAppendable interface
        public StringBuilder Append(StringBuilder text)
        {
            // Writes each label line before its value, with the required master first and the
            // presented media second; callers reading the text depend on this order.
            InfoBuilder.AddInfoLine(text, "RequiredMaster");
            InfoBuilder.AddInfoLine(text, RequiredMaster);
            InfoBuilder.AddInfoLine(text, "PresentMedia");
            InfoBuilder.AddInfoLine(text, PresentMedia);
            return text;
        }
    }
}

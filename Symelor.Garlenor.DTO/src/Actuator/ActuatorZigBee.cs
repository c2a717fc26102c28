using System;
using System.Runtime.Serialization;
using System.Text;
using Symelor.Garlenor.Common.Misc;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Represents one actuator ZigBee file containing all ZigBee RF configuration data.
    /// </summary>
    /// <remarks>
    /// It is recommended to create only new instance on this class by using <see cref="StandardActuatorFactory.CreateNewZigBee()" />.
    /// </remarks>
    [Serializable]
    [DataContract]
    [PD1460Compatible]
    public class ActuatorZigBee : IStringBuilderAppendable
    {
        /// <summary>
        /// Installation code for ZigBee - 4-byte string representing a combination of site and serial numbers
        /// </summary>
        [DataMember]
        [PD1460Compatible]
        public string InstallationCode { get; set; }

        /// <summary>
        /// Returns a string containing all RF definitions.
        /// </summary>
        /// <returns>String containing RF addressing information.</returns>
        public StringBuilder Append(StringBuilder text)
        {
            // Prints the code exactly as stored, with no length or format check.
            Utility.InfoBuilder.AddInfoLine(text, "InstallationCode  : {0}", InstallationCode);
            return text;
        }
    }
}

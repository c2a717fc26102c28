using System;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// Representation of block L011.R001 "Mifare Configuration".
    /// </summary>
    [Serializable]
    public class ActuatorMifareConfiguration
    {
        /// <summary>
        /// The data from the array positions 0, 1 and 2 are used for 4Series locking devices and PD2
        /// respectively.
        /// Position are "reserved field" defined in security document.
        /// "PD2" - "reserved space 1"
        /// "4Series" - "Reserved Space 2"
        /// "3Series" - "Special Settings Space"
        /// </summary>
        /// <value>
        /// Reading Null is not  allowed.
        /// </value>
        public ActuatorMifareSearchGroup[] SearchGroups
        {
            // Positions 0, 1 and 2 map to fixed reserved fields, so the order of the groups
            // matters and null is not allowed.
            get { return _SearchGroups; }
            set { _SearchGroups = value; }
        }
        private ActuatorMifareSearchGroup[] _SearchGroups;
    }
}

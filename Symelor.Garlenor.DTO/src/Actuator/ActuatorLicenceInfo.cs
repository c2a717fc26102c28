using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// L017.R001 Locking Device Licence Information
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    [DataContract]
    public class ActuatorLicenceInfo
    {
        /// <summary>
        /// Data version of this block.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public byte Version
        {
            // Block data version; gives the layout the other two fields were read with.
            get { return _Version; }
            set { _Version = value; }
        }
        private byte _Version;

        /// <summary>
        /// The type of a locking device specifies the primarily available range of functions.
        /// </summary>
        /// <value>
        /// Reading Null is not permitted.
        /// </value>
        [PD1460Compatible]
        [DataMember]
        public SystemLevel SystemLevel
        {
            get { return _SystemLevel; }
            set { _SystemLevel = value; }
        }
        private SystemLevel _SystemLevel;
        
        /// <summary>
        /// Optional functions are available in a locking device for a fee.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public FunctionFlags FunctionFlags
        {
            get { return _FunctionFlags; }
            set { _FunctionFlags = value; }
        }
        private FunctionFlags _FunctionFlags;

        /// <summary>
        /// Provides some debug info for the console.
        /// </summary>
        /// <returns>A string with the object info</returns>
        public override string ToString()
        {
            // Console debug text only; the format has no fixed layout for parsing.
            string formatString = "Version: {0}; SystemLevel: {1}; FunctionFlags: {2}";

            return string.Format(formatString, Version, this.SystemLevel, FunctionFlags);
        }


    }
}

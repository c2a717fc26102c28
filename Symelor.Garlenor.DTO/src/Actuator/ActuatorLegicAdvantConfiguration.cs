using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// L027.R001 Legic Advant Configuration.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ActuatorLegicAdvantConfiguration
    {
        /// <summary>
        /// One configuration for each application segment can be stored in the locking device.
        /// </summary>
        /// <value>
        /// Reading Null is not allowed.
        /// Index 0 is always reserved for the project segment. The application segments start at index 1.
        /// </value>
        [DataMember]
        public ActuatorStampConfiguration[] StampConfigurations
        {
            // Index 0 holds the project segment configuration; application segments start at index
            // 1, so this array must not be reindexed or compacted.
            get { return _StampConfigurations; }
            set { _StampConfigurations = value; }
        }
        private ActuatorStampConfiguration[] _StampConfigurations;

        /// <summary>
        /// Priority, in which the stamps are searched for the segments.
        /// </summary>
        /// <value>
        /// Reading Null is not allowed. Setting Null in any element is also not allowed.
        /// </value>
        /// <remarks>
        /// The array must be filled with unique numbers ranging from zero up to ConfigurationNumbers-1.
        /// </remarks>
        [DataMember]
        public byte[] StampPriority
        {
            // Each value from 0 to the count minus one must appear once; with three
            // configurations, {2,0,1} is a valid order.
            get { return _StampPriority; }
            set { _StampPriority = value; }
        }
        private byte[] _StampPriority;
    }
}

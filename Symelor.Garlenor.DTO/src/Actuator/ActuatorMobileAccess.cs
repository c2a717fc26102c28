using System;
using System.Runtime.Serialization;
using Symelor.Garlenor.Common.Misc;
using Symelor.Garlenor.DTO.Actuator;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.DTO.Actuator
{
    /// <summary>
    /// L034.001 Mobile Access Configuration
    /// </summary>
    [Serializable]
    [PD1460Compatible]
    [DataContract]
    public class ActuatorMobileAccess
    {
        /// <summary>
        /// Setting to Null is not allowed.
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public byte[] PeripheralId
        {
            // Must be set before the object is serialized.
            get { return _PeripheralId; }
            set { _PeripheralId = value; }
        }
        private byte[] _PeripheralId;

        /// <summary>
        /// Index in the project Project-ID array. Range 0..9
        /// 0 - Stamp 8055  This is the populated Match Code for Virtual Network
        /// 1 - Stamp 8060  Project ID for Private Network
        /// 2 - Stamp 8065  Project ID for Private Network
        /// 3 - Stamp 8070  Project ID for Private Network
        /// 4 - Stamp 8075  Project ID for Private Network
        /// 5 - Stamp 8080  Project ID for Private Network
        /// 6 - Stamp 8085  Project ID for Private Network
        /// 7 - Stamp 8090  Project ID for Private Network
        /// 8 - Stamp 8095  Project ID for Private Network
        /// 9 - Stamp 8100  Project ID for Private Network
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public byte ProjectIdIndex
        {
            // Only 0 to 9 are valid; 0 picks the virtual network match code and 1 to 9 pick
            // private network project IDs.
            get { return _ProjectIdIndex; }
            set { _ProjectIdIndex = value; }
        }
        private byte _ProjectIdIndex;

        /// <summary>
        /// This setting should also be hooked up to the Mobile ID activation
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public MobileAccessActivationTechnology ActivatedCommunicationTechnology
        {
            get { return _ActivatedCommunicationTechnology; }
            set { _ActivatedCommunicationTechnology = value; }
        }
        private MobileAccessActivationTechnology _ActivatedCommunicationTechnology;
   
        /// <summary>
        /// Mobile access authentication
        /// </summary>
        [PD1460Compatible]
        [DataMember]
        public MobileAccessAccessAuthentication AccessAuthentication
        {
            get { return _AccessAuthentication; }
            set { _AccessAuthentication = value; }
        }
        private MobileAccessAccessAuthentication _AccessAuthentication;
   }
}

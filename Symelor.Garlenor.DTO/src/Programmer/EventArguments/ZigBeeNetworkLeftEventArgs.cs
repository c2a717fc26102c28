/*
 * Completion arguments for leaving a ZigBee network; the only addition is its specific result.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ZigBeeNetworkLeftEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.LeaveZigBeeNetworkResult SpecificResult { get; set; }

    }
}

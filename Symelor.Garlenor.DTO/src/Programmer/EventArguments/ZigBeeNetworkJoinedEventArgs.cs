/*
 * Completion arguments for joining a ZigBee network; the only addition is its specific result.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ZigBeeNetworkJoinedEventArgs : ExecutedEventArgs
    {
        [DataMember]
        public Results.JoinZigBeeNetworkResult SpecificResult { get; set; }

    }
}

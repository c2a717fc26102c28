/*
 * Notification of a PIN state change; it derives from plain EventArgs, so it carries no general
 * result or message.
 */
using System;
using System.Runtime.Serialization;
using EventArgs = System.EventArgs;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class PinStateChangedEventArgs : EventArgs
    {
        [DataMember]
        public Parameter.PinState PinState { get; set; }
    }
}

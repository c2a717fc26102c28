/*
 * Progress arguments for a firmware update; it adds nothing to ExecutingEventArgs.
 */
using System;
using System.Runtime.Serialization;

namespace Symelor.Garlenor.DTO.Programmer.EventArguments
{
    [Serializable]
    [DataContract]
    public class ActuatorFirmwareUpdatingEventArgs : ExecutingEventArgs
    {
    }
}

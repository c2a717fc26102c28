using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Launching of the reader by a system authorisation medium.
    /// </summary>
    public interface ILaunchingFunctions
    {
        event EventHandler<LaunchingEventArgs> Launching;
        int ReadSystemAutorisationMedia();
    }
}

using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// What every reader offers: the event that tells of a medium put on or taken off.
    /// </summary>
    public interface ICommonReaderFunctions
    {
        event EventHandler<MediaChangedEventArgs> MediaChanged;
    }
}

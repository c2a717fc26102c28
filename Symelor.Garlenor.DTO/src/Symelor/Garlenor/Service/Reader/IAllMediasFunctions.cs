using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Reader
{
    /// <summary>
    /// Subscribing to the media changes of one caller.
    /// </summary>
    public interface IAllMediasFunctions
    {
        void SubscribeMediaChangedEvent(ContextBase context, EventHandler<MediaChangedEventArgs> mediaChanged);
        void UnSubscribeMediaChangedEvent(ContextBase context, EventHandler<MediaChangedEventArgs> mediaChanged);
    }
}

using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Formatting the memory card of the programmer.
    /// </summary>
    public interface IFormatMemory
    {
        void FormatMemory(ContextBase context, EventHandler<MemoryFormattedEventArgs> executedHandler);
    }
}

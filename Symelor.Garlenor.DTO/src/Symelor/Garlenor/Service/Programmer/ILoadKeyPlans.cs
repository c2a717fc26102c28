using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Reading the list of key plans.
    /// </summary>
    public interface ILoadKeyPlans
    {
        /// <summary>
        /// The list comes back through executedHandler.
        /// </summary>
        void LoadKeyPlans(ContextBase context, EventHandler<KeyPlansLoadedEventArgs> executedHandler);
        /// <summary>
        /// Also takes an executingHandler, which is called while the list is read.
        /// </summary>
        void LoadKeyPlans(ContextBase context, EventHandler<KeyPlansLoadedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler);
    }
}

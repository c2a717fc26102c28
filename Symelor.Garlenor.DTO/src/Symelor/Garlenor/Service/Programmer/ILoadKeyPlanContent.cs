using System;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Reading the content of a key plan.
    /// </summary>
    public interface ILoadKeyPlanContent
    {
        /// <summary>
        /// The outcome, with the content, comes back through executedHandler.
        /// </summary>
        void LoadKeyPlanContent(LoadKeyPlanContentContext context, EventHandler<KeyPlanContentLoadedEventArgs> executedHandler);
        /// <summary>
        /// Also takes an executingHandler, which is called while the reading runs.
        /// </summary>
        void LoadKeyPlanContent(LoadKeyPlanContentContext context, EventHandler<KeyPlanContentLoadedEventArgs> executedHandler, EventHandler<ExecutingEventArgs> executingHandler);
    }
}

using System;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Deleting a key plan.
    /// </summary>
    public interface IDeleteKeyPlan
    {
        /// <summary>
        /// The outcome comes back through executedHandler.
        /// </summary>
        void DeleteKeyPlan(DeleteKeyPlanContext context, EventHandler<KeyPlanDeletedEventArgs> executedHandler);
    }
}

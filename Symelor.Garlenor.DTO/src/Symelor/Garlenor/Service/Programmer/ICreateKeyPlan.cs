using System;
using Symelor.Garlenor.DTO.Programmer.EventArguments;
using Symelor.Garlenor.DTO.Programmer.Parameter;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Making a key plan.
    /// </summary>
    public interface ICreateKeyPlan
    {
        /// <summary>
        /// There is no return value; the outcome comes back through executedHandler.
        /// </summary>
        void CreateKeyPlan(CreateKeyPlanContext context, EventHandler<KeyPlanCreatedEventArgs> executedHandler);
    }
}

using System;
using Symelor.Garlenor.DTO;
using Symelor.Garlenor.DTO.Programmer.EventArguments;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Deleting all key plans.
    /// </summary>
    public interface IDeleteAllKeyPlans
    {
        /// <summary>
        /// Acts on all key plans at once, so it takes only the base context.
        /// </summary>
        void DeleteAllKeyPlans(ContextBase context, EventHandler<AllKeyPlansDeletedEventArgs> executedHandler);
    }
}

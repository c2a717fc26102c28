/*
 * Gives implementers one read-only property, ParentKeyPlan, returning a ProgrammerKeyPlan.
 */
using Symelor.Garlenor.DTO.Programmer.Content;

namespace Symelor.Garlenor.PumoriController.Tasks
{
    internal interface IParentKeyPlan
    {
        ProgrammerKeyPlan ParentKeyPlan { get; }
    }
}

/*
 * Declares a named modification that can execute itself and supply its reverse modification.
 */
namespace Symelor.Shared.Common.Modifications
{
    public interface IModification
    {
        string Name { get; }

        IModification GetReverseModification();

        void Execute();
    }
}

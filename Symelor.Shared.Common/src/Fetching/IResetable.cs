/*
 * Declares one parameterless Reset method for implementers to supply.
 */
namespace Symelor.Shared.Common.Fetching
{
    public interface IResetable
    {
        void Reset();
    }
}

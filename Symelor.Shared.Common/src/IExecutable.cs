/*
 * Declares one parameterless Execute method for implementers to supply.
 */
namespace Symelor.Shared.Common
{
    public interface IExecutable
    {
        void Execute();
    }
}

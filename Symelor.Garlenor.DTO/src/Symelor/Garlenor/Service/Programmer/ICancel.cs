using Symelor.Garlenor.DTO;

namespace Symelor.Garlenor.Service.Programmer
{
    /// <summary>
    /// Cancelling the running job of a caller.
    /// </summary>
    public interface ICancel
    {
        void Cancel(ContextBase context);
    }
}

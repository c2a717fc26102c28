namespace Symelor.Shared.Common
{
    /// <summary>
    /// Describes interface for objects, which can be cancelled.
    /// </summary>
    public interface ICancelable
    {
        /// <summary>
        /// Cancels the current object. Asks thread on which the operation is execuding to cancel the operation.
        /// New threads for continuation will not be queued.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Cancels the current object. If the <paramref name="cancelImmediately"/> is set to <c>true</c>
        /// thread is aborted.
        /// </summary>
        /// <param name="cancelImmediately">If set to <c>true</c> cancel immediately(use <see cref="System.Threading.Thread.Abort()"/>). </param>
        void Cancel(bool cancelImmediately);
    }
}

/*
 * Runs an action against a DispatcherObject on the thread that owns it.
 */
using System;
using System.Windows.Threading;

namespace Symelor.Shared.Wpf.Extensions
{
    public static class DispatcherObjectExtensions
    {
        public static void InvokeWpf<T>(this T caller, Action<T> action) where T : DispatcherObject
        {
            if (!caller.Dispatcher.CheckAccess())
            {
                // From another thread the action is queued asynchronously, and the method returns
                // before it runs.
                caller.Dispatcher.BeginInvoke(action, caller);

                return;
            }

            action(caller);
        }
    }
}

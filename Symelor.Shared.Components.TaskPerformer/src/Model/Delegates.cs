/*
 * Delegate signatures for a task's run, clean-up and variadic function calls.
 */
namespace Symelor.Shared.Components.TaskPerformer.Model
{
    public delegate void RunDelegate();

    public delegate void CleanUpDelegate();

    public delegate object FunctionDelegate(params object[] parameters);
}

/*
 * Tells whether packages are being deleted from or written to the programmer.
 */
namespace Symelor.Est.Plugin.ActuatorUpdate.Steps
{
    public enum UpdatingStatus
    {
        Deleting,
        Writing
    }
}

using System;

namespace Symelor.Garlenor.PumoriController.Misc
{
    /// <summary>
    /// Used in data objects. Changing some of the properties might raise the changed event.
    /// </summary>
    public interface IModified
    {
        /// <summary>
        /// Indicates that a property object has been changed.
        /// </summary>
        event EventHandler Changed;
    }
}

using System.IO;

using Symelor.Shared.Drivers;

namespace Symelor.Garlenor.PumoriController.FirmwareUpdate
{
    /// <summary>
    /// Should be derived by all classes which implements a complete update sequence.
    /// </summary>
    internal interface IUpdate
    {
        /// <summary>
        /// <para>
        /// Called when an increment of the complete update process has finished and the result can be displayed. If an
        /// time consuming process takes place it periodically issues UpdateProgress events. It provides a way to cancel
        /// the process while it is running.
        /// </para>
        /// </summary>
        event UpdateProgressHandler UpdateProgress;

        /// <summary>
        /// <para>
        /// Called after an update has completed. The param reasonForFinish reports if the update was finished
        /// successfully or not. If not, it gives the reason for unsuccessful finish of the process.
        /// </para>
        /// </summary>
        event UpdateFinishedHandler UpdateFinished;

        /// <summary>
        /// <para>
        /// This should be called first to enter the first increment of the update process. The param file gives the name
        /// of the firmware update file. It must contain the full path if it is not in the current directory. The method
        /// returns immediatelly. Often such an update process is carried out in a seperate thread so to avoid blocking
        /// the UI.
        /// </para>
        /// <para>
        /// Normally this is done in a separate thread and the complete update process runs asynchroniously in this
        /// thread. A public variable tells if the process operates in its own thread. It can be controlled from the
        /// outside, i.e. the caller can wait until the process has finished before he leaves the current scope.
        /// </para>
        /// </summary>
        /// <param name="stream">The stream to the firmware container.</param>
        /// <param name="driver">The serial communication driver.</param>
        void StartUpdate( Stream stream, IDriver driver );

        /// <summary>
        /// Cancels a running update process.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Should bring the update object in a default state calling all necessary cleanup operations.
        /// </summary>
        void Reset();
    }
}

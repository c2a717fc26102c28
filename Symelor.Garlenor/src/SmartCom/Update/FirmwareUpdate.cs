namespace Symelor.Garlenor.SmartCom.Update
{
using Symelor.Garlenor.Kabafile.Domain;
using Symelor.Garlenor.SmartCom.Data;
using System.Windows.Forms;
using Symelor.Garlenor.FileHandler;
using System.Linq;

	#region delegate definitions
	/// <summary>
	/// This delegate type is used to register for the UpdateFinished event.
	/// </summary>
	public delegate void UpdateFinishedHandler(UpdateStatusCode cause);

	/// <summary>
	/// This delegate type is used to register for the UpdateProgress event.
	/// </summary>
	public delegate void UpdateProgressHandler(int percentDone);

	/// <summary>
	/// This delegate type is used so that IUpdate states can register for updates from IUpdateDriver states
	/// </summary>
	internal delegate void UpdateByteReceivedHandler(byte data);
	#endregion
	
	#region IUpdateDriver interface
	/// <summary>
	/// Used for communication between IUpdate states and IUpdateDriver states, providing the capability to
	/// register for updates (<see cref="UpdateByteReceived"/>) and write updates to the driver's send buffer
	/// (<see cref="UpdateWriteData"/>)
	/// </summary>
	internal interface IUpdateDriver
	{
		/// <summary>
		/// Writes data to the physical driver's send buffer.
		/// </summary>
		/// <param name="data">The data to send</param>
        void UpdateWriteData(byte[] data);

        /// <summary>
        /// Fires once per received byte, so update states handle their protocol byte by byte.
        /// Handlers must return quickly and must not call UpdateWriteData in a way that assumes the
        /// byte was already processed.
        /// </summary>
        event UpdateByteReceivedHandler UpdateByteReceived;
	}
	#endregion
	
	#region IUpdate interface
	/// <summary>
	/// Defines the interface that all update mechanisms have to comply to.
	/// </summary>
	internal interface IUpdate
	{
		/// <summary>
		/// This event is fired every time about 1% of the file has been transfered.
		/// </summary>
		event UpdateProgressHandler UpdateProgress;

		/// <summary>
		/// This event is fired when the update process finished - either successfully or otherwise.
		/// </summary>
		event UpdateFinishedHandler	UpdateFinished;

		/// <summary>
		/// Starts update.
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="driver"></param>
        void StartUpdate(string filename, IUpdateDriver driver);

		/// <summary>
		/// Cancels the update process
		/// </summary>
		void Cancel();

		/// <summary>
		/// Resets the update.
		/// </summary>
		void Reset();
	}
	#endregion
	

}

/*
 * Event payload carrying one LaunchingState, fixed by the constructor; the private setter means
 * outside code cannot change it afterwards.
 */
using System;

namespace Symelor.Garlenor.DTO
{
    /// <summary>
    /// Launching event arguments
    /// </summary>
    [Serializable]
	public class LaunchingEventArgs : EventArgs
	{
		#region Fields

		private Enumerations.LaunchingState _LaunchingState;
		#endregion

		#region Properties

		public Enumerations.LaunchingState LaunchingState
		{
			get => this._LaunchingState;
			private set => this._LaunchingState = value;
		}

		#endregion

		#region Constructor

		public LaunchingEventArgs(Enumerations.LaunchingState launchingState) :
			base()
		{
			this._LaunchingState = launchingState;
		}

		#endregion

	}

}
